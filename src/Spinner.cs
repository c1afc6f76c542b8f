/*
 * Rotates an image by a fixed step on a timer to draw a spinner. The timer is advanced in Update
 * only while spinning, and Hide also disables the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spinner : MonoBehaviour
{
	[SerializeField]
	private Image _spinnerImage;

	[SerializeField]
	private bool _ccw;

	[SerializeField]
	private float _refreshRate = 0.02f;
	
	/// <summary>
	/// With the defaults, 5 degrees every 0.02 seconds is 250 degrees per second.
	/// </summary>
	[SerializeField]
	private float _rotationAmount = 5f;

	[SerializeField]
	private bool _enabledInstantly;

	private bool _isSpinning;
	private SimpleTimer _spinTimer = new SimpleTimer();

	private void Start ()
	{
		if (_enabledInstantly)
		{
			Show();
		}
	}

	public void Show()
	{
		_spinnerImage.enabled = true;

		// Clears earlier handlers so that repeated Show calls do not stack rotations.
		_spinTimer.ResetAllSubscriptions();
		_spinTimer.Fired += OnTimerFired;
		OnTimerFired();
		_isSpinning = true;
	}

	private void OnTimerFired()
	{
		Spin();
		_spinTimer.FireAfter(_refreshRate);
	}

	private void Spin ()
	{
		// A positive angle around the forward axis turns counter-clockwise, so _ccw picks the
		// sign.
		_spinnerImage.transform.Rotate(Vector3.forward, _ccw?_rotationAmount:-_rotationAmount);
	}

	public void Hide()
	{
		_spinnerImage.enabled = false;
		// The current rotation is kept, so the next Show continues from the same angle.
		_isSpinning = false;
	}

	private void Update()
	{
		if (_isSpinning)
		{
			_spinTimer.Update();
		}
	}
}
