/*
 * Works out which magic items a user owns, one per MagicType, and whether the next level can be
 * bought. Ownership comes from scanning the bag for magic-prefixed ids. Levels and types come from
 * the item info provider, prices from ItemInfoCache, and the previous level of an item from the
 * cached level chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MagicInfoHelper
{
	public static string MagicPrefix = "soft_magic";
	public static string FakeMagicItemId = "soft_magic_fake";

	public static Dictionary<MagicType, List<ItemInfo>> GetAllMagic()
	{
		return ItemInfoCache.AllMagicItemInfosMap;
	}

	public static Dictionary<MagicType, ItemInfoWrapper> GetCharacterMagic(Dictionary<string, int> userBag)
	{
		Dictionary<MagicType, ItemInfoWrapper> magicMemo = new Dictionary<MagicType, ItemInfoWrapper>();

		// Every MagicType gets a key, and its value is null when the bag holds no magic of that
		// type.
		foreach (MagicType magicType in Enum.GetValues(typeof(MagicType)))
		{
			ItemInfoWrapper magicInfo = GetMagicByType(magicType, userBag);
			magicMemo.Add(magicType, magicInfo);
		}

		return magicMemo;
	}

	public static bool IsUpgradeAvailable(ItemInfo magicItem, Dictionary<string, int> userBag, int userGold, out string errorText)
	{
		// A missing price counts as 0, so the gold check passes.
		int magicItemPrice = CommonInfoHelper.GetItemInfoPrice(magicItem.itemId);
		MagicState magicState = GetMagicState(magicItem.itemId, userBag);

		errorText = null;
		switch (magicState)
		{
			case MagicState.Available:
				{
					// trying to buy...
					if (magicItemPrice > userGold)
					{
						errorText = "window.magic.error.not_enough_gold";
						return false;
					}
					else
					{
						return true;
					}
				}
			case MagicState.Consumed:
				{
					errorText = "window.magic.error.consumed";
					return false;
				}
			case MagicState.Unavailable:
				{
					errorText = "window.magic.error.unavailable";
					return false;
				}
		}

		// Reached only for a MagicState value not handled above.
		errorText = "window.magic.error.unknown";
		return false;
	}

	public static MagicState GetMagicState(string magicId, Dictionary<string, int> bag)
	{
		ItemInfo magicItemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(magicId);
		ItemInfoWrapper characterMagic = GetMagicByType(magicItemInfo.magicType, bag);
		int canditateIndex = magicItemInfo.magicLevel;
		// With no owned magic of this type the current level is -1, so only a level 0 item can be
		// Available.
		int currentIndex = characterMagic != null ? characterMagic.ItemInfo.magicLevel : -1;

		// Example: when level 2 is owned, a level 3 candidate gives -1 and is Available, level 2
		// gives 0 and is Consumed, and level 4 gives -2 and is Unavailable.
		int difference = currentIndex - canditateIndex;

		if (difference >= 0)
		{
			return MagicState.Consumed;
		}
		else if (difference == -1)
		{
			return MagicState.Available;
		}
		else
		{
			return MagicState.Unavailable;
		}
	}

	public static ItemInfo CreateFakeMagic()
	{
		return EntryPoint.Instance.ItemInfoProvider.GetItemInfo(FakeMagicItemId);
	}

	static ItemInfoWrapper GetMagicByType(MagicType magicType, Dictionary<string, int> userBag)
	{
		foreach (var item in userBag)
		{
			string itemId = item.Key;
			int itemAmount = item.Value;

			if (!itemId.StartsWith(MagicPrefix))
				continue;

			ItemInfo magicItemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(itemId);
			// Returns the first bag entry that matches, wrapped together with its amount.
			if (magicItemInfo.magicType == magicType)
				return new ItemInfoWrapper(magicItemInfo, itemAmount);
		}

		return null;
	}

	public static string GetPrevMagic(string magicItemId)
	{
		string prevMagicItemId;
		if (ItemInfoCache.PrevLevelMagicMap.TryGetValue(magicItemId, out prevMagicItemId))
		{
			return prevMagicItemId;
		}

		return null;
	}
}
