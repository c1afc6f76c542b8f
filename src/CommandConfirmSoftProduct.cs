/*
 * Server command that asks to store a soft-currency purchase with its id, amount and price, and
 * the reply event that rebuilds the product and reads the server's status.
 */
using Sfs2X.Entities.Data;

public class ConfirmSoftProductCommand : NetworkCommandBase
{
	public const string CMD = "confirmSoftProduct";

	public const string ProductId = "productId";
	/// <summary>
	/// These key names differ from the billing command's; for example, the amount key is
	/// productAmount here and amount there.
	/// </summary>
	public const string ProductAmount = "productAmount";
	public const string ProductPrice = "productPrice";

	SoftProduct _product;

	public ConfirmSoftProductCommand( int actorId, SoftProduct product ) : base( actorId, CMD, true, false )
	{
		_product = product;
	}

	public override ISFSObject ToSFS()
	{
		ISFSObject obj = base.ToSFS();

		obj.PutUtfString( ProductId, _product.ProductId );
		obj.PutInt( ProductAmount, (int)_product.Amount );
		obj.PutInt( ProductPrice, (int)_product.Price );

		return obj;
	}
}

public class ConfirmSoftProductEvent
{
	public ConfirmSoftProductEvent( ISFSObject data )
	{
		ActorId = data.GetInt( "id" );

		string productId = data.GetUtfString( ConfirmSoftProductCommand.ProductId );
		int productAmount = data.GetInt( ConfirmSoftProductCommand.ProductAmount );
		int productPrice = data.GetInt( ConfirmSoftProductCommand.ProductPrice );

		Product = new SoftProduct( productId, productAmount, productPrice );

		// Status tells BillingPersister whether to resolve or reject the pending soft purchase.
		Status = data.GetBool( "status" );
	}

	public int ActorId { get; private set; }
	public SoftProduct Product { get; private set; }
	public bool Status { get; private set; }
}
