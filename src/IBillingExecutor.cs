using System;
using RSG;

/// <summary>
/// The platform store: starts and confirms real-money purchases.
/// </summary>
public interface IBillingExecutor
{
    /// <summary>
    /// Raised for a purchase the store reports outside InitiatePurchase.
    /// </summary>
    event Action<BillingProduct> DelayedPurchase;

    IPromise Initialize();

    IPromise<BillingProduct> InitiatePurchase(BillingProduct product);

    IPromise<BillingProduct> ConfirmPurchase(BillingProduct product);
}
