/// <summary>
/// Immutable store product: its store ID, its type, and the amount it grants, kept as a SafeInt.
/// </summary>
public class BillingProduct
{
	public BillingProduct( string productId, BillingProductType productType, int amount )
	{
		ProductId = productId;
		ProductType = productType;
		Amount = (SafeInt)amount;
	}

	public string ProductId { get; private set; }
	public BillingProductType ProductType { get; private set; }
	public SafeInt Amount { get; private set; }
}
