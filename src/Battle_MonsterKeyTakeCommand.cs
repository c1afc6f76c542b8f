/*
 * Sends a key-take request that carries only the base command fields; no extra data is added.
 */
using Sfs2X.Entities.Data;

public class Battle_MonsterKeyTakeCommand : NetworkCommandBase {
	public const string CMD = "monsterKeyTake";

	public const string DataWeaponPointId = "spawnPointId";

	public Battle_MonsterKeyTakeCommand(int actorId) : base(actorId, CMD, false, false) {
	}

	public override ISFSObject ToSFS() {
		return base.ToSFS();
	}
}
