/*
 * Builds static lookups from the store front's soft products on first access and keeps them for
 * the rest of the run, because nothing here resets them. AllItemInfos feeds AllMagicItemInfosMap,
 * which in turn feeds PrevLevelMagicMap, so reading a later property builds the earlier ones
 * first. The store's product list must already be filled when any of them is first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ItemInfoCache
{
	static List<ItemInfo> _allItemInfos;
	static Dictionary<MagicType, List<ItemInfo>> _allMagicItemInfosMap;
	static Dictionary<string, int> _itemInfoPrices;
	static Dictionary<string, string> _prevLevelMagicMap;

	public static List<ItemInfo> AllItemInfos
	{
		get
		{
			if (_allItemInfos == null)
			{
				List<SoftProduct> products = EntryPoint.Instance.StoreFront.GetSoftProducts();
				List<string> productsIds = products.ConvertAll(softProduct => softProduct.ProductId);
				_allItemInfos = productsIds.ConvertAll(productId => EntryPoint.Instance.ItemInfoProvider.GetItemInfo(productId));
			}
			return _allItemInfos;
		}
	}

	public static Dictionary<MagicType, List<ItemInfo>> AllMagicItemInfosMap
	{
		get
		{
			if (_allMagicItemInfosMap == null)
			{
				_allMagicItemInfosMap = new Dictionary<MagicType, List<ItemInfo>>();
				// The fake magic item is left out, and every MagicType gets a key even when its
				// list is empty.
				List<ItemInfo> allMagicItems = AllItemInfos.FindAll(item =>
				   item.itemId.StartsWith(MagicInfoHelper.MagicPrefix) &&
				   item.itemId != MagicInfoHelper.FakeMagicItemId);

				foreach (MagicType magicType in Enum.GetValues(typeof(MagicType)))
				{
					List<ItemInfo> magicInfos = allMagicItems.FindAll(itemInfo => itemInfo.magicType == magicType);
					_allMagicItemInfosMap.Add(magicType, magicInfos);
				}

			}
			return _allMagicItemInfosMap;
		}
	}

	public static Dictionary<string, int> ItemInfoPrices
	{
		get
		{
			if (_itemInfoPrices == null)
			{
				_itemInfoPrices = new Dictionary<string, int>();
				List<SoftProduct> products = EntryPoint.Instance.StoreFront.GetSoftProducts();
				foreach (SoftProduct sp in products)
				{
					// The int cast drops the fraction, so a price of 9.99 becomes 9. A repeated
					// product id makes Add throw.
					_itemInfoPrices.Add(sp.ProductId, (int)sp.Price);
				}
			}
			return _itemInfoPrices;
		}
	}

	public static Dictionary<string, string> PrevLevelMagicMap
	{
		get
		{
			if (_prevLevelMagicMap == null)
			{
				_prevLevelMagicMap = new Dictionary<string, string>();
				foreach (var item in AllMagicItemInfosMap)
				{
					var magicItemInfoList = new List<ItemInfo>(item.Value);
					// Example: levels 3, 2 and 1 map the level 3 id to the level 2 id and the
					// level 2 id to the level 1 id. The lowest level gets no entry.
					var magicItemInfoListSortedCollection = magicItemInfoList.OrderByDescending(itemInfo => itemInfo.magicLevel);

					var magicLevelItemInfos = new List<ItemInfo>(magicItemInfoListSortedCollection);
					for (int i = 0; i < magicLevelItemInfos.Count - 1; i++)
						_prevLevelMagicMap.Add(magicLevelItemInfos[i].itemId, magicLevelItemInfos[i + 1].itemId);
				}
			}
			return _prevLevelMagicMap;
		}
	}
}
