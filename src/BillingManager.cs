/*
 * Runs the billing flow in a fixed order: a store purchase, then a save through the persister,
 * then confirmation with the store, so the transaction closes only after the save succeeds.
 * Initialize readies the persister and then the executor. It then waits 0.5 seconds for purchases
 * the executor raises through DelayedPurchase, and saves and confirms the one received before
 * marking itself ready. Soft products skip the store and go straight to the persister.
 */
using System;
using RSG;

public class BillingManager : IBillingManager, IDisposable
{
	private string _delayedPurchaseHash = "delayedPurchaseHash";
	private float _delayedPurchaseTimeout = 0.5f;

	IBillingExecutor _executor;
	IBillingPersister _persister;

	bool _inited = false;

	/// <summary>
	/// Only the most recent DelayedPurchase product is kept; a later event overwrites an earlier
	/// one.
	/// </summary>
	BillingProduct _delayedPurchaseProduct;

	public BillingManager( IBillingExecutor executor, IBillingPersister persister )
	{
		_executor = executor;
		_persister = persister;

		_executor.DelayedPurchase += OnDelayedPurchase;
	}

	private void OnDelayedPurchase( BillingProduct delayedProduct )
	{
		_delayedPurchaseProduct = delayedProduct;
	}

	public IPromise<BillingProduct> BuyBillingProduct( BillingProduct product )
	{
		// A rejection at any step skips the rest, so a failed save leaves the store purchase
		// unconfirmed.
		return _executor.InitiatePurchase( product ).Then( partiallyPurchasedProduct =>
			_persister.PersistBillingProduct( partiallyPurchasedProduct ) ).Then( fullyPurchasedProduct =>
			_executor.ConfirmPurchase( fullyPurchasedProduct ) );
	}

	public IPromise<SoftProduct> BuySoftProduct( SoftProduct product )
	{
		return _persister.PersistSoftProduct( product );
	}

	public IPromise Initialize()
	{
		// Later calls resolve at once without rerunning the chain.
		if (_inited) {
			Promise promise = new Promise();
			promise.Resolve();
			return promise;
		}

		return _persister.Initialize().Then( () => 
			{
				return _executor.Initialize();
			}
		).Then(() => 
			{
				return WaitForDelayedPurchase();
			}	
		).Then(() => 
			{
				return HandleDelayedPurchase();
			}	
		).Then( () => 
			{
				_inited = true;
			}	
		);
	}

	private IPromise WaitForDelayedPurchase() 
	{
		Promise promise = new Promise();
		EntryPoint.Instance.TimerManager.SetTimer( _delayedPurchaseHash, _delayedPurchaseTimeout, delegate (string timerHash ) {

			promise.Resolve();
		});

		return promise;
	}

	private IPromise HandleDelayedPurchase() 
	{
		Promise promise = new Promise();

		if ( _delayedPurchaseProduct != null ) {

			_persister.PersistBillingProduct( _delayedPurchaseProduct ).Then( fullyPurchasedProduct =>
				_executor.ConfirmPurchase( fullyPurchasedProduct ) ).Done( confirmedProduct => {

					promise.Resolve();
				}, exception => {
				
					promise.Reject( exception );
				} );

		} else {

			promise.Resolve();
		}

		return promise;
	}

	public void Dispose()
	{
		_executor.DelayedPurchase -= OnDelayedPurchase;
	}
}
