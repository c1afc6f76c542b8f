/*
 * Parses a full player sync, turning each element of the "playersList" array into a
 * BattlePlayerData, in array order. An empty array gives an empty BattlePlayers list.
 */
using UnityEngine;
using System.Collections.Generic;

using Sfs2X.Entities.Data;

public class Battle_PlayersListUpdatedEvent
{
	public const string CMD = "playersSync";

	public const string DataPlayersList = "playersList";

    public const string DataPlayerHealth = "health";
    public const string DataPlayerCurrentWeapon = "currentWeapon";
    /// <summary>
    /// Both of these constants are "spawnPointId": the first is the key inside the player's
    /// "currentWeapon" object, and the second is the key on the player object itself.
    /// </summary>
    public const string DataPlayerWeaponPointId = "spawnPointId";
    public const string DataPlayerSpawnPointId = "spawnPointId";
    public const string DataPlayerPosition = "position";
    public const string DataPlayerRotation = "rotation";
    public const string DataPlayerKills = "kills";
    public const string DataPlayerDeaths = "deaths";

    public List<BattlePlayerData> BattlePlayers = new List<BattlePlayerData>();

	public Battle_PlayersListUpdatedEvent(ISFSObject data)
	{
        ISFSArray playersList = data.GetSFSArray(DataPlayersList);

        foreach (object p in playersList)
        {
            // Each element must be an ISFSObject, because the "as" cast returns null for any other
            // element type.
            BattlePlayers.Add(new BattlePlayerData(p as ISFSObject));
        }
	}
}
