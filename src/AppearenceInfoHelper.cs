/*
 * Picks appearance items out of the store products and the user's bag, where a bag maps item ids
 * to amounts, and buys the default appearance through the store front.
 */
using RSG;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppearenceInfoHelper
{
	public static string AppearencePrefix = "soft_appearence";
	public static string DefaultPostfix = "default";

	public static List<SoftProduct> GetAllAppearence()
	{
		List<SoftProduct> products = EntryPoint.Instance.StoreFront.GetSoftProducts();

		// Keeps ids that start with the prefix but drops any that end in the default postfix, so
		// the default model is left out of this list.
		IEnumerable<SoftProduct> productsQuery =
			from item in products
			where
				item.ProductId.StartsWith(AppearencePrefix) &&
				!item.ProductId.EndsWith(DefaultPostfix)
			select item;

		return productsQuery.ToList();
	}

	public static List<ItemInfo> GetCharacterAppearence(Dictionary<string, int> bag)
	{
		List<string> appearenceIds = CommonInfoHelper.GetSpecificItems(bag.Keys.ToList(), AppearencePrefix);
		// Bag amounts are ignored, and the default appearance is included if the bag holds it.
		return appearenceIds.ConvertAll(appearenceItem => EntryPoint.Instance.ItemInfoProvider.GetItemInfo(appearenceItem));
	}

	public static bool HaveDefaultAppearence(Dictionary<string, int> bag)
	{
		List<string> bagItems = bag.Keys.ToList();

		return bagItems.Find(itemId => itemId == "soft_appearence_default") != null;
	}

	public static bool HaveDefaultModelColor(float modelColor)
	{
		return Mathf.Approximately(modelColor, PublicInfoHelper.DefaultColor);
	}

	public static IPromise BuyDefaultAppearence()
	{
		Promise buyPromise = new Promise();

		// The bought product is dropped, and only success or the store's exception is passed on.
		EntryPoint.Instance.StoreFront.BuySoftProduct("soft_appearence_default").Done(softProduct =>
		{
			buyPromise.Resolve();
		}, exception =>
		{
			buyPromise.Reject(exception);
		});

		return buyPromise;
	}
}
