using RSG;
using System;

public class MagicBroker : IDisposable
{
	IStoreFront _storeFront;
	Promise _magicPromise;

	public MagicBroker(IStoreFront storeFront)
	{
		_storeFront = storeFront;
		EventController.Instance.GetEvent<Lobby_UseItemFromBagEvent>().Subscribe(OnUseItemFromBagReceived);
	}

	/// <summary>
	/// Buys the new level first and only then consumes the old item from the bag. A failed purchase
	/// skips the consume step.
	/// </summary>
	public IPromise UpgradeMagic(string newMagicId, string oldMagicId)
	{
		return _storeFront.BuySoftProduct(newMagicId).Then(boughtProduct =>
		{
			return UseItemFromBag(oldMagicId);
		});
	}

	/// <summary>
	/// Only one call may be in flight: a second call replaces _magicPromise, and any UseItemFromBag
	/// event then resolves the newest one.
	/// </summary>
	IPromise UseItemFromBag(string itemId)
	{
		_magicPromise = new Promise();

		// if item id is empty than means that here is no previous magic item, and we substitute the magic
		// so no need to use the magic
		if (string.IsNullOrEmpty(itemId))
		{
			_magicPromise.Resolve();
			return _magicPromise;
		}

		int userId = EntryPoint.Instance.UserModel.Id;
		Lobby_UseItemFromBagCommand command = new Lobby_UseItemFromBagCommand(userId, itemId);
		EntryPoint.Instance.NetworkFacade.SendCommand(command);

		return _magicPromise;
	}

	void OnUseItemFromBagReceived(Lobby_UseItemFromBagEvent data)
	{
		_magicPromise.Resolve();
	}

	public void Dispose()
	{
		EventController.Instance.GetEvent<Lobby_UseItemFromBagEvent>().Unsubscribe(OnUseItemFromBagReceived);
	}
}
