/*
 * Parses the monster-mode start message, keeping the "spawnPointId" it sends as
 * MonsterKeySpawnPointId.
 */
using Sfs2X.Entities.Data;

public class Battle_MonsterModeStartEvent
{
	public const string CMD = "monsterModeStart";

	public const string DataSpawnPointId = "spawnPointId";

    public int MonsterKeySpawnPointId { get; private set; }

	public Battle_MonsterModeStartEvent(ISFSObject data)
	{
        MonsterKeySpawnPointId = data.GetInt(DataSpawnPointId);
	}
}
