/// <summary>
/// Immutable soft product: its id, plus the amount granted and the price, both kept as SafeInt.
/// </summary>
public class SoftProduct
{
	public SoftProduct( string productId, int amount, int price )
	{
		ProductId = productId;
		Amount = (SafeInt)amount;
		Price = (SafeInt)price;
	}

	public string ProductId { get; private set; }
	public SafeInt Amount { get; private set; }
	public SafeInt Price { get; private set; }
}
