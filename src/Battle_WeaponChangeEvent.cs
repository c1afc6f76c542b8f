/*
 * Parses a weapon change for one actor, identifying the new weapon by the "spawnPointId" inside
 * the nested "weapon" object.
 */
using UnityEngine;

using Sfs2X.Entities.Data;

public class Battle_WeaponChangeEvent
{
    public const string CMD = "weaponChange";

    public const string DataWeapon = "weapon";
    public const string DataWeaponPointId = "spawnPointId";

    public int ActorId { get; private set; }
    public int WeaponPointId { get; private set; }
    
    public Battle_WeaponChangeEvent(ISFSObject data)
    {
        ActorId = data.GetInt("id");
        WeaponPointId = data.GetSFSObject(DataWeapon).GetInt(DataWeaponPointId);
    }
}
