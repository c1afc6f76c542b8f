/*
 * Parses a respawn message by passing its nested "player" object to BattlePlayerData, so a
 * respawned player gets the same full snapshot that a list sync produces.
 */
using Sfs2X.Entities.Data;
using UnityEngine;


public class Battle_PlayerRespawnEvent {
    public const string CMD = "playerRespawn";

    public const string DataPlayer = "player";

    public BattlePlayerData Player { get; private set; }

    public Battle_PlayerRespawnEvent(ISFSObject data) {
        ISFSObject playerData = data.GetSFSObject(DataPlayer);

        Player = new BattlePlayerData(playerData);
    }
}
