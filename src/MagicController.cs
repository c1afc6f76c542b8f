/*
 * Coordinates casting a magic. When the activator view reports a chosen magic id, the controller
 * remembers it, hides the magic panel and shows the abort button. The next target the navigator
 * finds raises MagicUsed with that id and the hit position, spends one item from the user's bag,
 * and resets. The abort button and the local player's death also reset the state and bring the
 * panel back. Init must run before use, and DeInit undoes its subscriptions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MagicController : MonoBehaviour 
{
    public event Action<string, Vector3> MagicUsed = (a, b) => { };

    [SerializeField]
    private MagicActivatorView _magicActivator;
    [SerializeField]
    private MagicNavigator _magicNavigator;
    [SerializeField]
    private Button _abortMagicButton;
    [SerializeField]
    private WidgetAnimator _magicAbortAnimator;
    [SerializeField]
    private WidgetAnimator _magicActivatorAnimator;

    private UserBagController _userBagController;
    private bool _magicActivated;
    private string _magicId;

    public void Init(Camera actorCamera)
    {
        // The bag controller is handed to the activator before the bag controller's own Init
        // requests the bag data.
        _userBagController = new UserBagController();
        _magicActivator.Init(this, _userBagController);
        _userBagController.Init();
        _magicNavigator.Init(actorCamera);
        _magicActivator.MagicActivated += OnMagicActivated;
        _magicNavigator.TargetFound += OnMagicTargetFound;
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Subscribe(OnPlayerDead);
        _abortMagicButton.onClick.AddListener(AbortMagicButtonHandler);
        // Starts in the idle state, with the magic panel shown.
        AbortMagicButtonHandler();
    }

    private void OnPlayerDead(Battle_PlayerDeadEvent data)
    {
        // Only a death whose target is the local user cancels a pending cast.
        if (data.TargetId == EntryPoint.Instance.UserModel.Id)
        {
            AbortMagicButtonHandler();
        }
    }

    private void AbortMagicButtonHandler()
    {
        _magicActivated = false;
        _magicId = string.Empty;
        ShowMagicPanel();
    }

    private void ShowMagicPanel()
    {
        _magicActivatorAnimator.Animate(AnimationEvent.OnElementShow);
        _magicAbortAnimator.Animate(AnimationEvent.OnElementHide);
    }

    private void OnMagicTargetFound(Vector3 targetPosition)
    {
        // Presses on the ground are ignored unless a magic has been picked first.
        if (!_magicActivated)
        {
            return;
        }

        // The flag is cleared first, so it is already off while MagicUsed handlers run.
        _magicActivated = false;

        MagicUsed(_magicId, targetPosition);

        // Decrements the bag's local count for this id; a count of zero is left at zero.
        _userBagController.UseItemFromBag(_magicId);

        AbortMagicButtonHandler();
    }
 
	private void OnMagicActivated(string magicId)
    {
        _magicActivated = true;
        _magicId = magicId;
        HideMagicPanel();
    }

    private void HideMagicPanel()
    {
        _magicActivatorAnimator.Animate(AnimationEvent.OnElementHide);
        _magicAbortAnimator.Animate(AnimationEvent.OnElementShow);
    }

    public void DeInit()
    {
        _magicActivator.Deinit();
        _userBagController.Deinit();
        _magicActivator.MagicActivated -= OnMagicActivated;
        _magicNavigator.TargetFound -= OnMagicTargetFound;
        EventController.Instance.GetEvent<Battle_PlayerDeadEvent>().Unsubscribe(OnPlayerDead);
        _abortMagicButton.onClick.RemoveListener(AbortMagicButtonHandler);
    }
}
