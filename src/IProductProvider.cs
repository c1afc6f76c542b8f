/*
 * Declares the billing and soft product lists, and a lookup of one product of either kind by id.
 */
using System.Collections.Generic;

/// <summary>
/// The product catalogue.
/// </summary>
public interface IProductProvider
{
    List<BillingProduct> GetBillingProducts();

    BillingProduct GetBillingProductById(string productId);

    List<SoftProduct> GetSoftProducts();

    SoftProduct GetSoftProductById(string productId);
}
