/*
 * Holds the fixed product catalog: three consumable billing products granting 100, 500 and 1000
 * units, and soft products that each grant one unit for a price. Each dictionary is keyed by the
 * same id its product carries, so a lookup by id returns the matching entry. The list getters feed
 * the store front and the store registration, and the by-id getters throw when an id is not in the
 * catalog.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public class ProductProvider : IProductProvider
{
	Dictionary<string, BillingProduct> _billingProducts;
	Dictionary<string, SoftProduct> _softProducts;

	public ProductProvider()
	{
		// BillingExecutor.AddProducts registers each entry's ProductId with the store, and
		// ProcessPurchase maps the store's id back through GetBillingProductById, so the key and
		// the product id must stay equal.
		_billingProducts = new Dictionary<string, BillingProduct>() {

			{ "company.elsazo.beatthemout.gold_100", new BillingProduct( "company.elsazo.beatthemout.gold_100", BillingProductType.Consumable, 100 ) },
			{ "company.elsazo.beatthemout.gold_500", new BillingProduct( "company.elsazo.beatthemout.gold_500", BillingProductType.Consumable, 500 ) },
			{ "company.elsazo.beatthemout.gold_1000", new BillingProduct( "company.elsazo.beatthemout.gold_1000", BillingProductType.Consumable, 1000 ) }
		};

		// The arguments are id, amount and price; for example, soft_magic_fire_02 grants 1 for a
		// price of 495.
		_softProducts = new Dictionary<string, SoftProduct>() { 

			//avatar appearence
			{ "soft_appearence_default", new SoftProduct("soft_appearence_default", 1, 0) },
			{ "soft_appearence_granny", new SoftProduct("soft_appearence_granny", 1, 100) },
			{ "soft_appearence_samura", new SoftProduct("soft_appearence_samura", 1, 115) },
			{ "soft_appearence_beardy", new SoftProduct("soft_appearence_beardy", 1, 135) },
			{ "soft_appearence_piraty", new SoftProduct("soft_appearence_piraty", 1, 155) },
			{ "soft_appearence_smarty", new SoftProduct("soft_appearence_smarty", 1, 170) },
			{ "soft_appearence_chick_helen", new SoftProduct("soft_appearence_chick_helen", 1, 195) },
			{ "soft_appearence_chick_katelin", new SoftProduct("soft_appearence_chick_katelin", 1, 205) },
			{ "soft_appearence_chick_lana", new SoftProduct("soft_appearence_chick_lana", 1, 215) },
			{ "soft_appearence_skeleton_skinny", new SoftProduct("soft_appearence_skeleton_skinny", 1, 220) },
			{ "soft_appearence_skeleton_clothy", new SoftProduct("soft_appearence_skeleton_clothy", 1, 235) },
			{ "soft_appearence_skeleton_archy", new SoftProduct("soft_appearence_skeleton_archy", 1, 245) },
			{ "soft_appearence_skeleton_goldy", new SoftProduct("soft_appearence_skeleton_goldy", 1, 260) },

			//magic
			{ "soft_magic_fire_00", new SoftProduct("soft_magic_fire_00", 1, 200) },
			{ "soft_magic_fire_01", new SoftProduct("soft_magic_fire_01", 1, 305) },
			{ "soft_magic_fire_02", new SoftProduct("soft_magic_fire_02", 1, 495) },
			{ "soft_magic_water_00", new SoftProduct("soft_magic_water_00", 1, 150) },
			{ "soft_magic_water_01", new SoftProduct("soft_magic_water_01", 1, 310) },
			{ "soft_magic_water_02", new SoftProduct("soft_magic_water_02", 1, 470) },
			{ "soft_magic_wind_00", new SoftProduct("soft_magic_wind_00", 1, 180) },
			{ "soft_magic_wind_01", new SoftProduct("soft_magic_wind_01", 1, 320) },
			{ "soft_magic_wind_02", new SoftProduct("soft_magic_wind_02", 1, 490) },
			{ "soft_magic_earth_00", new SoftProduct("soft_magic_earth_00", 1, 130) },
			{ "soft_magic_earth_01", new SoftProduct("soft_magic_earth_01", 1, 340) },
			{ "soft_magic_earth_02", new SoftProduct("soft_magic_earth_02", 1, 510) }
		};
	}

	public List<BillingProduct> GetBillingProducts()
	{
		// Returns a new list on each call; its order follows the dictionary's enumeration, which
		// the code does not sort.
		return _billingProducts.Values.ToList();
	}

	public BillingProduct GetBillingProductById( string productId )
	{
		BillingProduct product = null;
		if (_billingProducts.TryGetValue( productId, out product )) {

			return product;
		}

		// StoreFront calls this before starting a purchase, so an unknown id fails before anything
		// is sent.
		throw new Exception( string.Format( "Product provider: No billing product with id = {0} was found.", productId ) );
	}

	public List<SoftProduct> GetSoftProducts()
	{
		return _softProducts.Values.ToList();
	}

	public SoftProduct GetSoftProductById( string productId )
	{
		SoftProduct product = null;
		if (_softProducts.TryGetValue( productId, out product )) {

			return product;
		}

		// Soft products follow the same rule: a missing id throws.
		throw new Exception( string.Format( "Product provider: No soft product with id = {0} was found.", productId ) );
	}
}
