/*
 * Serializable description of an item as set up in the Unity inspector; its itemId doubles as the
 * unique hash for content selectors.
 */
using UnityEngine;
using System;

[Serializable]
public class ItemInfo : IContentSelectorItem
{
	public string itemId;
	public string itemName;
	public string itemDescription;
	public Sprite itemPicture;
	public Sprite itemPictureLocked;
	public UnitModelController avatarModel;

	public CreatureType creatureType;
	public MagicType magicType;
	public int magicLevel;
	public int magicImpact;
	public int magicRange;

	public string GetUniqueHash ()
	{
		return itemId;
	}
}
