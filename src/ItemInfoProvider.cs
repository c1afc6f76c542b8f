/*
 * Looks up item descriptions by itemId from an inspector-filled array, building a dictionary on
 * the first lookup and reusing it afterwards.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ItemInfoProvider : MonoBehaviour, IItemInfoProvider
{
	[SerializeField]
	private ItemInfo[] _itemInfos;

	private Dictionary<string, ItemInfo> _itemMap;

	public ItemInfo GetItemInfo( string itemId )
	{
		if ( _itemMap == null ) {

			_itemMap = CreateItemMap();
		}

		ItemInfo itemInfo = null;
		if (_itemMap.TryGetValue( itemId, out itemInfo )) {

			return itemInfo;
		}

		throw new Exception( string.Format( "ItemInfoProvider: No item info for {0} was found.", itemId ) );
	}

	private Dictionary<string, ItemInfo> CreateItemMap()
	{
		var itemMap = new Dictionary<string, ItemInfo>();

		for (int i = 0; i < _itemInfos.Length; ++i) 
		{
			var info = _itemInfos[i];
			// Dictionary.Add throws on a duplicate itemId, so every entry in the array needs its
			// own id.
			itemMap.Add( info.itemId, info );
		}

		return itemMap;
	}
}
