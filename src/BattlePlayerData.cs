/*
 * Builds a read-only snapshot of one battle participant from a server object: id, nickname, model
 * and colour (read through PublicInfoHelper from the nested "publicInfo" object), health, held
 * weapon, spawn point, kills, deaths and transform. Battle_PlayerRespawnEvent and
 * Battle_PlayersListUpdatedEvent both build their player data with this constructor.
 */
using UnityEngine;

using Sfs2X.Entities.Data;

public class BattlePlayerData {
    public int ActorId { get; private set; }
    public int WeaponPointId { get; private set; }
    public string Nick { get; private set; }
    public string ModelId { get; private set; }
    public float ModelColor { get; private set; }
    public float Health { get; private set; }
    public int SpawnPointId { get; private set; }
    public Vector3 Position { get; private set; }
    public Quaternion Rotation { get; private set; }
    public int Kills { get; private set; }
    public int Deaths { get; private set; }

    public BattlePlayerData(ISFSObject sfsPlayer) {
        ActorId = sfsPlayer.GetInt("id");

        ISFSObject publicInfo = sfsPlayer.GetSFSObject("publicInfo");
        Nick = PublicInfoHelper.GetNickFromPublicInfo(publicInfo);
        ModelId = PublicInfoHelper.GetModelIdFromPublicInfo(publicInfo);
        ModelColor = PublicInfoHelper.GetModelColorFromPublicInfo(publicInfo);

        Health = sfsPlayer.GetFloat("health");
        // The weapon is identified by the "spawnPointId" inside the nested "currentWeapon" object,
        // which is a separate value from the player's own top-level "spawnPointId" read on the
        // next line.
        WeaponPointId = sfsPlayer.GetSFSObject("currentWeapon").GetInt("spawnPointId");
        SpawnPointId = sfsPlayer.GetInt("spawnPointId");

        Kills = sfsPlayer.GetInt("kills");
        Deaths = sfsPlayer.GetInt("deaths");

        ISFSArray positionData = sfsPlayer.GetSFSArray("position");
        ISFSArray rotationData = sfsPlayer.GetSFSArray("rotation");

        // Both arrays need at least three floats, read in x, y, z order, and the rotation is given
        // as Euler angles in degrees.
        Position = new Vector3(positionData.GetFloat(0), positionData.GetFloat(1), positionData.GetFloat(2));
        Vector3 rotationEuler = new Vector3(rotationData.GetFloat(0), rotationData.GetFloat(1), rotationData.GetFloat(2));
        Rotation = Quaternion.Euler(rotationEuler);
    }
}
