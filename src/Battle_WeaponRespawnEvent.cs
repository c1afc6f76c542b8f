/*
 * Parses a weapon respawn, taking the weapon's spawn point id from the nested "weapon" object in
 * the same way Battle_WeaponChangeEvent does.
 */
using UnityEngine;

using Sfs2X.Entities.Data;

public class Battle_WeaponRespawnEvent
{
	public const string CMD = "weaponRespawn";

	public const string DataWeapon = "weapon";
	public const string DataWeaponPointId = "spawnPointId";

	public int WeaponPointId { get; private set; }
	
	public Battle_WeaponRespawnEvent(ISFSObject data)
	{
        WeaponPointId = data.GetSFSObject(DataWeapon).GetInt(DataWeaponPointId);
	}
}
