/*
 * Makes the button on the same object non-interactable after each click and re-enables it once a
 * timeout in seconds has passed. The timer is advanced every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpamBlocker : MonoBehaviour
{
	[SerializeField]
	public float _timeOutPeriod;

	private Button _actorButton;
	private SimpleTimer _blockExpireTimer = new SimpleTimer();	

	private void Start ()
	{
		// A Button component on this object is required; GetComponent is called once, in Start.
		_actorButton = this.GetComponent<Button>();
		_actorButton.onClick.AddListener(BlockHandler);

		_blockExpireTimer.Fired += UnblockHandler;
	}

	private void Update ()
	{
		_blockExpireTimer.Update();
	}

	private void BlockHandler ()
	{
		_actorButton.interactable = false;
		// No second click can arrive while the button is disabled, so the timer is not restarted
		// early.
		_blockExpireTimer.FireAfter(_timeOutPeriod);
	}

	private void UnblockHandler ()
	{
		_actorButton.interactable = true;
	}

	private void OnDestroy()
	{
		_actorButton.onClick.RemoveListener(BlockHandler);
		_blockExpireTimer.Fired -= UnblockHandler;
	}
	
	private void Reset ()
	{
		// Unity calls Reset when the component is added or reset in the editor, so the default
		// timeout is 2 seconds.
		_timeOutPeriod = 2f;
	}
}
