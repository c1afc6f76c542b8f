/*
 * Wraps Unity IAP behind promises. Initialize registers the provider's billing products with the
 * store and settles once OnInitialized or OnInitializeFailed reports back. InitiatePurchase starts
 * a store purchase whose promise is settled later by ProcessPurchase or OnPurchaseFailed, and
 * ConfirmPurchase tells the store to finish a pending transaction. When the store reports a
 * purchase while no purchase promise is waiting, it is raised through DelayedPurchase instead.
 * ConfirmPurchase reads the controller directly, so it needs a completed Initialize.
 */
using UnityEngine.Purchasing;
using RSG;
using System.Collections.Generic;
using System;

public class BillingExecutor : IBillingExecutor, IStoreListener
{
	/// <summary>
	/// Set to an empty delegate so it can be raised without a null check.
	/// </summary>
	public event Action<BillingProduct> DelayedPurchase = delegate {}; 	

	/// <summary>
	/// Static, so the controller set by OnInitialized is shared by every instance of this class.
	/// </summary>
	static IStoreController _storeController;	

	IProductProvider _productProvider;

	private Promise _deferredInit;
	/// <summary>
	/// Holds the promise of the latest InitiatePurchase; ProcessPurchase and OnPurchaseFailed clear
	/// it after settling it.
	/// </summary>
	private Promise<BillingProduct> _deferredPurchase;

	private bool _inited = false;

	public BillingExecutor(IProductProvider productProvider)
	{
		_productProvider = productProvider;
	}

	public IPromise Initialize()
	{

		// A second call after success is rejected; after a failed init _inited is false again, so
		// a retry starts over.
		if (_inited) {
			Promise promise = new Promise();
			promise.Reject( new Exception("BillingExecutor: Double initialization is now permitted." ) );

			return promise;
		}
			
		return InitializePurchasing();
	}

	public IPromise<BillingProduct> InitiatePurchase (BillingProduct product)
	{	
		// Assigned before BuyProductID so its rejection paths and the later store callbacks find
		// this promise.
		_deferredPurchase = new Promise<BillingProduct>();

		BuyProductID( product.ProductId );

		return _deferredPurchase;
	}

	public IPromise<BillingProduct> ConfirmPurchase (BillingProduct product)
	{
		Promise<BillingProduct> deferredPromise = new Promise<BillingProduct>();

		Product uProduct = _storeController.products.WithID( product.ProductId );
		if ( uProduct != null ) 
		{
			// ProcessPurchase returns Pending, so this call is what lets the store finish the
			// transaction.
			_storeController.ConfirmPendingPurchase( uProduct );
			deferredPromise.Resolve( product );
		} 
		else 
		{
			deferredPromise.Reject( new Exception( string.Format( "BillingExecutor: Product {0} can't be consumed.", product.ProductId ) ) );
		}

		return deferredPromise;
	}

	private IPromise InitializePurchasing() 
	{
		_deferredInit = new Promise();

		ConfigurationBuilder builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance( ) );
		AddProducts( _productProvider.GetBillingProducts(), builder );
		// Results arrive asynchronously in OnInitialized or OnInitializeFailed, which settle
		// _deferredInit.
		UnityPurchasing.Initialize( this, builder );

		return _deferredInit;
	}

	private void AddProducts( List<BillingProduct> products, ConfigurationBuilder builder )
	{
		foreach (var product in products) 
		{
			ProductType productType = ConvertProductType( product.ProductType );
			builder.AddProduct( product.ProductId, productType );
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		_storeController = controller;
		_inited = true;

		UnityThreadHelper.Dispatcher.Dispatch(() =>
		{
			_deferredInit.Resolve();
		});
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		_inited = false;

		UnityThreadHelper.Dispatcher.Dispatch(() =>
		{
			_deferredInit.Reject( new Exception( string.Format( "StoreExecutor: {0}", error.ToString() ) ) );
		});
	}
		
	private ProductType ConvertProductType( BillingProductType internalProductType )
	{
		switch (internalProductType)
		{
			case BillingProductType.Consumable:
				return ProductType.Consumable;
			case BillingProductType.NonConsumable:
				return ProductType.NonConsumable;
			default:
				// Any other type falls back to Consumable.
				return ProductType.Consumable;
		}
	}

	private void BuyProductID( string productId ) 
	{
		if (!_inited) {
			// The rejection is queued through the dispatcher, so the promise is settled after
			// InitiatePurchase has returned it rather than before.
			UnityThreadHelper.Dispatcher.Dispatch(() =>
				{
					_deferredPurchase.Reject( new Exception( "BillingExecutor: Can't buy product, system is not initialized." ) );
				});
			return;
		}

		Product product = _storeController.products.WithID( productId );
		if (product != null && product.availableToPurchase) 
		{
			_storeController.InitiatePurchase( product );
		} 
		else 
		{
			UnityThreadHelper.Dispatcher.Dispatch(() =>
				{
					_deferredPurchase.Reject( new Exception( "BillingExecutor: Product is not found." ) );
				});
		}
	}
		
	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs args )
	{
		var product = _productProvider.GetBillingProductById( args.purchasedProduct.definition.id );

		UnityThreadHelper.Dispatcher.Dispatch(() =>
		{
			if ( _deferredPurchase != null ) {

				_deferredPurchase.Resolve( product );
				_deferredPurchase = null;
			} else {

				DelayedPurchase( product );
			}
		});

		// Pending keeps the transaction open until ConfirmPurchase, which BillingManager calls
		// only after the persister has saved it.
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		UnityThreadHelper.Dispatcher.Dispatch(() =>
		{
			Exception exception = new Exception( string.Format( "BillingExecutor: PurchaseFail, Product: '{0}', PurchaseFailureReason: {1}.",
				product.definition.storeSpecificId, failureReason ) );

			if ( _deferredPurchase != null ) {

				_deferredPurchase.Reject( exception );
				_deferredPurchase = null;
			}
		});
	}
}
