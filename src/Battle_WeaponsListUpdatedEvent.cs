/*
 * Parses a weapon sync by collecting the "spawnPointId" of every entry in "weaponsList" into
 * WeaponsNotInPlace, in list order. An empty list gives an empty result.
 */
using UnityEngine;
using System.Collections.Generic;

using Sfs2X.Entities.Data;

public class Battle_WeaponsListUpdatedEvent
{
	public const string CMD = "weaponsSync";

	public const string DataWeaponsList = "weaponsList";
    public const string DataWeaponPointId = "spawnPointId";

    public List<int> WeaponsNotInPlace = new List<int>();

	public Battle_WeaponsListUpdatedEvent(ISFSObject data)
	{
        ISFSArray listData = data.GetSFSArray(DataWeaponsList);

        foreach (object w in listData)
        {
            // Each element is expected to be an ISFSObject.
            ISFSObject weaponsData = w as ISFSObject;
            int weaponPointId = weaponsData.GetInt(DataWeaponPointId);
            WeaponsNotInPlace.Add(weaponPointId);
        }
	}
}
