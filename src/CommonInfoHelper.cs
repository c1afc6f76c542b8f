/*
 * Small bag and price lookups used by the appearance, magic and scroller code.
 */
using System.Collections.Generic;
using System.Linq;

public class CommonInfoHelper
{
	public static List<string> GetSpecificItems(List<string> allItems, string prefix)
	{
		IEnumerable<string> itemsQuery =
			from itemId in allItems
			where itemId.StartsWith(prefix)
			select itemId;

		return itemsQuery.ToList();
	}

	public static bool IsItemInBag(string itemId, Dictionary<string, int> bag)
	{
		List<string> bagItems = bag.Keys.ToList();

		// This is a linear search over a copy of the keys, and it gives the same result as a key
		// lookup in the bag.
		return bagItems.Find(existingItemId => itemId == existingItemId) != null;
	}

	public static int GetItemInfoPrice(string itemId)
	{
		int itemPrice = 0;

		// An id missing from the price cache gives 0, the same as a free item.
		if (ItemInfoCache.ItemInfoPrices.TryGetValue(itemId, out itemPrice))
		{
			return itemPrice;
		}

		return 0;
	}
}
