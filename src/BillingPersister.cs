/*
 * Saves purchases on the server by sending a confirm command and turning the server's reply event
 * into a promise. A three-second timer rejects that promise if no reply arrives first. Initialize
 * must run first, since it subscribes the reply handlers; Dispose removes them. Each persist
 * method stores its promise in a field, so replies and timeouts settle whichever promise of that
 * kind was created last.
 */
using System;
using RSG;

public class BillingPersister : IBillingPersister, IDisposable
{
	/// <summary>
	/// Seconds before a pending persist is rejected as timed out.
	/// </summary>
	float _persistTimeout = 3f;

	NetworkFacade _networkFacade;

	Promise<BillingProduct> _deferredStored;
	Promise<SoftProduct> _deferredSoftStored;

	bool _inited = false;

	public BillingPersister( NetworkFacade networkFacade )
	{
		_networkFacade = networkFacade;
	}

	public IPromise Initialize()
	{
		Promise promise = new Promise();

		EventController.Instance.GetEvent<ConfirmBillingProductEvent>().Subscribe( OnStoreProductBought );
		EventController.Instance.GetEvent<ConfirmSoftProductEvent>().Subscribe( OnStoreSoftProductBought );

		promise.Resolve();
		_inited = true;

		return promise;
	}

	public IPromise<BillingProduct> PersistBillingProduct( BillingProduct product )
	{
		_deferredStored = new Promise<BillingProduct>();

		int playerId = EntryPoint.Instance.UserModel.Id;
		ConfirmBillingProductCommand command = new ConfirmBillingProductCommand( playerId, product );
		_networkFacade.SendCommand( command ); 

		// The timer key matches the command name, so OnStoreProductBought can drop this timer when
		// the reply arrives.
		EntryPoint.Instance.TimerManager.SetTimer( "confirmBillingProduct", _persistTimeout, OnGoldCommandTimeOut ); 

		return _deferredStored;
	}

	public IPromise<SoftProduct> PersistSoftProduct( SoftProduct product )
	{
		_deferredSoftStored = new Promise<SoftProduct>();

		int playerId = EntryPoint.Instance.UserModel.Id;
		ConfirmSoftProductCommand command = new ConfirmSoftProductCommand( playerId, product );
		_networkFacade.SendCommand( command ); 

		EntryPoint.Instance.TimerManager.SetTimer( "confirmSoftProduct", _persistTimeout, OnSoftCommandTimeOut ); 

		return _deferredSoftStored;
	}

	private void OnStoreProductBought( ConfirmBillingProductEvent data )
	{
		// Dropping the timer first stops the timeout from also rejecting a promise the reply
		// settles.
		EntryPoint.Instance.TimerManager.DropTimer( "confirmBillingProduct" ); 

		UnityThreadHelper.Dispatcher.Dispatch(() => 
		{
			// A false status rejects the promise even though the event still carries a product.
			if (data.Status) 
			{
				_deferredStored.Resolve( data.Product );
			} 
			else 
			{
				_deferredStored.Reject( new Exception( string.Format( "BillingPersister: Gold store command {0} failed.", "confirmBillingProduct" ) ) );
			}
		});
	}

	private void OnStoreSoftProductBought( ConfirmSoftProductEvent data )
	{
		EntryPoint.Instance.TimerManager.DropTimer( "confirmSoftProduct" ); 

		UnityThreadHelper.Dispatcher.Dispatch(() => 
		{
			if (data.Status) 
			{
				_deferredSoftStored.Resolve( data.Product );
			} 
			else 
			{
				_deferredSoftStored.Reject( new Exception( string.Format( "BillingPersister: Soft store command {0} failed.", "confirmSoftProduct" ) ) );
			}
		});
	}

	private void OnGoldCommandTimeOut( string commandHash )
	{
		UnityThreadHelper.Dispatcher.Dispatch(() => 
		{
			// commandHash is the timer key, so the message names the command that timed out.
			_deferredStored.Reject( new Exception( string.Format( "BillingPersister: Gold store command {0} timeout.", commandHash ) ) );
		});
	}

	private void OnSoftCommandTimeOut( string commandHash )
	{
		UnityThreadHelper.Dispatcher.Dispatch(() => 
			{
				_deferredSoftStored.Reject( new Exception( string.Format( "BillingPersister: Soft store command {0} timeout.", commandHash ) ) );
			});
	}

	public void Dispose()
	{
		// The guard keeps Dispose from unsubscribing handlers that Initialize never added, and
		// makes repeat calls do nothing.
		if (_inited) 
		{
			_inited = false;

			EventController.Instance.GetEvent<ConfirmBillingProductEvent>().Unsubscribe( OnStoreProductBought );
			EventController.Instance.GetEvent<ConfirmSoftProductEvent>().Unsubscribe( OnStoreSoftProductBought );
		}
	}
}
