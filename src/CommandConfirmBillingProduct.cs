/*
 * Defines the server command that asks to store a billing purchase and the reply event built from
 * the server's data; both use the same key names.
 */
using System;
using Sfs2X.Entities.Data;

public class ConfirmBillingProductCommand : NetworkCommandBase
{
	public const string CMD = "confirmBillingProduct";

	public const string ProductId = "productId";
	public const string ProductType = "productType";
	public const string ProductAmount = "amount";

	BillingProduct _product;

	public ConfirmBillingProductCommand( int actorId, BillingProduct product ) : base( actorId, CMD, true, false )
	{
		_product = product;
	}

	public override ISFSObject ToSFS()
	{
		ISFSObject obj = base.ToSFS();

		obj.PutUtfString( ProductId, _product.ProductId );
		// The type travels as its enum name, which the event turns back with Enum.Parse; an
		// unknown name makes the parse throw.
		obj.PutUtfString( ProductType, _product.ProductType.ToString() );
		// Amount is cast from SafeInt back to int before it is sent.
		obj.PutInt( ProductAmount, (int)_product.Amount );

		return obj;
	}
}

public class ConfirmBillingProductEvent
{
	public ConfirmBillingProductEvent( ISFSObject data )
	{
		// The "id" and "status" keys are read as raw strings, while the product fields use the
		// command's constants.
		ActorId = data.GetInt( "id" );

		string productId = data.GetUtfString( ConfirmBillingProductCommand.ProductId );
		string productTypeString = data.GetUtfString( ConfirmBillingProductCommand.ProductType );
		BillingProductType productType = (BillingProductType)Enum.Parse( typeof( BillingProductType ), productTypeString );
		int productAmount = data.GetInt( ConfirmBillingProductCommand.ProductAmount );

		Product = new BillingProduct( productId, productType, productAmount );

		Status = data.GetBool( "status" );
	}

	public int ActorId { get; private set; }
	public bool Status { get; private set; }
	public BillingProduct Product { get; private set; }
}
