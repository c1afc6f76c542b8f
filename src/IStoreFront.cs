using System.Collections.Generic;
using RSG;

/// <summary>
/// The shop as the windows see it: products by kind, and purchases by product id.
/// </summary>
public interface IStoreFront
{
    List<BillingProduct> GetBillingProducts();

    List<SoftProduct> GetSoftProducts();

    IPromise<BillingProduct> BuyBillingProduct(string billingProductId);

    IPromise<SoftProduct> BuySoftProduct(string softProductId);
}
