/*
 * Animates a localized "loading" label by adding one to three dots in turn on a timer. The timer
 * is advanced from Update only while dotting is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dotter : MonoBehaviour
{
	[SerializeField]
	private Text _dotterText;

	[SerializeField]
	private string _dotPrefix;

	[SerializeField]
	private float _refreshRate = 0.5f;
	
	[SerializeField]
	private bool _enabledInstantly;

	private int _dotCounter;
	private bool _isDotting;
	private SimpleTimer _dotTimer = new SimpleTimer();

	public const int DotsTotal = 3;

	private void Start ()
	{
		if (_enabledInstantly)
		{
			Show();
		}
	}

	public void Show()
	{
		// Overwrites any prefix set in the inspector with the localized text.
		_dotPrefix = LocalizationManager.Instance.GetLocalization("window.loading.loading");

		// Clears earlier handlers before subscribing, so calling Show again does not add a second
		// handler.
		_dotTimer.ResetAllSubscriptions();
		_dotTimer.Fired += OnTimerFired;
		_dotCounter = 0;
		// Draws the first frame at once rather than after the first delay.
		OnTimerFired();
		_isDotting = true;
	}

	private void OnTimerFired()
	{
		DotStep();
		_dotTimer.FireAfter(_refreshRate);
	}

	private void DotStep ()
	{
		string dots = new string('.', _dotCounter);
		_dotterText.text = string.Format("{0}{1}", _dotPrefix, dots);
		// Cycles 0, 1, 2, 3, 0, because (3 + 1) % 4 = 0.
		_dotCounter = (_dotCounter + 1) % (DotsTotal + 1);
	}

	public void Hide()
	{
		// Only stops advancing the timer, so the last dotted text stays on screen.
		_isDotting = false;
	}

	private void Update()
	{
		if (_isDotting)
		{
			_dotTimer.Update();
		}
	}
}
