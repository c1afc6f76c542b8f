/*
 * Parses the monster-mode finish message, keeping only the winner's id from its "id" key.
 */
using Sfs2X.Entities.Data;

public class Battle_MonsterModeFinishEvent
{
	public const string CMD = "monsterModeFinish";

	public const string DataWinnerId = "id";

	public int WinnerId { get; private set; }

	public Battle_MonsterModeFinishEvent(ISFSObject data)
	{
		WinnerId = data.GetInt(DataWinnerId);
	}
}
