/*
 * Requests taking the weapon at a spawn point, writing the point id under the "spawnPointId" key;
 * WeaponTrigger builds this command on interaction.
 */
using Sfs2X.Entities.Data;

public class Battle_WeaponTakeCommand : NetworkCommandBase {
	public const string CMD = "weaponTake";

	public const string DataWeaponPointId = "spawnPointId";

	int _weaponPointId;

	public Battle_WeaponTakeCommand(int actorId, int weaponPointId) : base(actorId, CMD, false, false) {
		_weaponPointId = weaponPointId;
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		obj.PutInt(DataWeaponPointId, _weaponPointId);
		return obj;
	}
}
