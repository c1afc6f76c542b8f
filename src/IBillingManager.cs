using RSG;

/// <summary>
/// Runs a purchase through the store and the server.
/// </summary>
public interface IBillingManager
{
    IPromise<BillingProduct> BuyBillingProduct(BillingProduct product);

    IPromise<SoftProduct> BuySoftProduct(SoftProduct product);
}
