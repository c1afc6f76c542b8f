/*
 * Lets callers buy by id: it resolves the id through the product provider, forwards the purchase
 * to the billing manager, and passes the outcome on through a promise of its own.
 */
using System.Collections.Generic;
using RSG;

public class StoreFront : IStoreFront
{
	IBillingManager _billingManager;
	IProductProvider _productProvider;

	public StoreFront( IBillingManager billingManager, 
		IProductProvider productProvider
	)
	{
		_productProvider = productProvider;
		_billingManager = billingManager;
	}

	public List<BillingProduct> GetBillingProducts()
	{
		return _productProvider.GetBillingProducts();
	}

	public List<SoftProduct> GetSoftProducts()
	{
		return _productProvider.GetSoftProducts();
	}

	public IPromise<BillingProduct> BuyBillingProduct( string billingProductId )
	{
		// An unknown id throws here, synchronously, before any promise is created.
		BillingProduct product = _productProvider.GetBillingProductById( billingProductId );
		Promise<BillingProduct> billingPurchasePromise = new Promise<BillingProduct>();

		// Both outcomes are copied onto billingPurchasePromise, so callers see the manager's
		// result or error unchanged.
		_billingManager.BuyBillingProduct( product ).Then(purchasedBillingProduct => 
			{
				billingPurchasePromise.Resolve( purchasedBillingProduct );
			}, exception => 
			{
				billingPurchasePromise.Reject( exception );
			}
		);

		return billingPurchasePromise;
	}

	public IPromise<SoftProduct> BuySoftProduct( string softProductId )
	{
		// Uses the same lookup rule as BuyBillingProduct.
		SoftProduct product = _productProvider.GetSoftProductById( softProductId );
		Promise<SoftProduct> softPurchasePromise = new Promise<SoftProduct>();

		_billingManager.BuySoftProduct( product ).Then(purchasedSoftProduct => 
			{
				softPurchasePromise.Resolve( purchasedSoftProduct );
			}, exception => 
			{
				softPurchasePromise.Reject( exception );
			}
		);

		return softPurchasePromise;
	}
}
