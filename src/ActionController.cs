/*
 * Fires ActionPerformed on a pointer press, then ignores further presses until a SimpleTimer fires
 * after ActionCooldownTime seconds (0.35 by default) and re-enables the button. The timer is
 * ticked from Update.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ActionController : MonoBehaviour, IPointerDownHandler
{
	public float ActionCooldownTime = 0.35f;
	public event Action ActionPerformed = () => { };

	private SimpleTimer _timer = new SimpleTimer();
	private bool _isActionAllowed = true;

	private void Start()
	{
		_timer.Fired += OnCoolDown;
	}

	private void Update()
	{
		_timer.Update();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (_isActionAllowed)
		{
			ActionPerformed.Invoke();

			// The block is set after the handlers have run, so the cooldown starts only once the
			// action has been reported.
			_isActionAllowed = false;
			_timer.FireAfter(ActionCooldownTime);
		}
	}

	private void OnCoolDown()
	{
		_isActionAllowed = true;
	}

    private void OnDestroy()
    {
        _timer.Fired -= OnCoolDown;
    }
}
