using RSG;

/// <summary>
/// Records purchases on the server.
/// </summary>
public interface IBillingPersister
{
    IPromise Initialize();

    IPromise<BillingProduct> PersistBillingProduct(BillingProduct product);

    IPromise<SoftProduct> PersistSoftProduct(SoftProduct product);
}
