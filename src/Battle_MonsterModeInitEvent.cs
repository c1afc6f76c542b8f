/*
 * Parses the monster-mode init message and turns the server's scheduled start into a countdown in
 * seconds.
 */
using Sfs2X.Entities.Data;

public class Battle_MonsterModeInitEvent
{
	public const string CMD = "monsterModeInit";

	public const string DataStartTime = "startTime";
	public const string DataServerTime = "serverTime";

	public float Delay { get; private set; }

	public Battle_MonsterModeInitEvent(ISFSObject data)
	{
		long start = data.GetLong(DataStartTime);
		long now = data.GetLong(DataServerTime);

		// Both times are in milliseconds: a start 4500 ms after server time gives a Delay of 4.5,
		// and a start that has already passed gives a negative value.
		Delay = (start - now) / 1000f;
	}
}
