/*
 * Keeps a queue of UI items under an anchor and drops the oldest one when the expiration timer
 * fires or when the count goes over the limit. Subclasses supply and dispose of items through
 * GetCleanItem and RemoveDirtyItem. Init must run before AddItem, and Update must keep running for
 * the timer to fire.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ShifterBase : MonoBehaviour
{
	[SerializeField]
	Transform _shifterAnchor;

	float _itemExpirationTime;
	int _itemsLimit;

	List<ShifterItemBase> _shifterItems = new List<ShifterItemBase>();

	SimpleTimer _expirationTimer = new SimpleTimer();

	public virtual void Init(float itemExpirationTime, int itemsLimit)
	{
		_itemExpirationTime = itemExpirationTime;
		_itemsLimit = itemsLimit;

		_expirationTimer.Fired += OnExpirationTimerFired;
	}

	public void AddItem(object itemContext)
	{
		ShifterItemBase newItem = GetCleanItem();
		newItem.transform.SetParent(_shifterAnchor);
		newItem.transform.localScale = Vector3.one;
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localRotation = Quaternion.identity;

		newItem.Init(itemContext);

		AddItemInternal(newItem);
	}

	void AddItemInternal(ShifterItemBase item)
	{
		_shifterItems.Add(item);

		if (_shifterItems.Count == 1)
		{
			// The timer starts only when the first item is added to an empty queue. Later items
			// wait for the countdown that restarts after each removal.
			_expirationTimer.FireAfter(_itemExpirationTime);
		}

		if (_shifterItems.Count > _itemsLimit)
		{
			// Example: with a limit of 3, a fourth add removes the oldest item at once and
			// restarts the countdown.
			OnExpirationTimerFired();
		}
	}

	void RemoveLastItem()
	{
		if (_shifterItems.Count > 0)
		{
			ShifterItemBase dirtyItem = _shifterItems[0];

			RemoveDirtyItem(dirtyItem);
			_shifterItems.RemoveAt(0);
		}
	}

	void OnExpirationTimerFired()
	{
		RemoveLastItem();

		if (_shifterItems.Count != 0)
		{
			_expirationTimer.FireAfter(_itemExpirationTime);
		}
	}

	protected abstract ShifterItemBase GetCleanItem();
	protected abstract void RemoveDirtyItem(ShifterItemBase dirtyItem);

	protected virtual void Update()
	{
		_expirationTimer.Update();
	}

	public virtual void DeInit()
	{
		_expirationTimer.Fired -= OnExpirationTimerFired;

		_shifterItems.ForEach(dirtyItem =>
		{
			RemoveDirtyItem(dirtyItem);
		});

		_shifterItems.Clear();
	}
}
