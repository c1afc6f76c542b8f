/*
 * Parses a weapon deletion. Here "spawnPointId" is read from the top level of the message, not
 * from a nested weapon object.
 */
using UnityEngine;

using Sfs2X.Entities.Data;

public class Battle_WeaponDeleteEvent
{
	public const string CMD = "weaponDelete";

	public const string DataWeaponPointId = "spawnPointId";

    public int WeaponPointId { get; private set; }
    
    public Battle_WeaponDeleteEvent(ISFSObject data)
	{
        WeaponPointId = data.GetInt(DataWeaponPointId);

	}
}
