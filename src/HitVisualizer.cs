/*
 * Flashes a hit overlay when the local player loses health. It subscribes to player HP changes in
 * Init and starts hidden. It plays the show animation for each negative change whose target is the
 * local user.
 */
using UnityEngine;
using UnityEngine.UI;

public class HitVisualizer : MonoBehaviour
{
    [SerializeField]
    private Image _hitImage;

    [SerializeField]
    private WidgetAnimator _animator;

    #region Unity
    public void Init()
    {
        EventController.Instance.GetEvent<Battle_PlayerHPChangedEvent>().Subscribe(OnPlayerHPChanged);
        // Starts hidden; only a hit shows it.
        _animator.AnimateImmediate(AnimationEvent.OnElementHide);
    }

    private void OnPlayerHPChanged(Battle_PlayerHPChangedEvent eventData)
    {
        var userId = EntryPoint.Instance.UserModel.Id;
        var targetId = eventData.TargetId;
        // Example: Amount -10 on the local user shows the overlay; +5, 0 or any damage to another
        // player does nothing.
        var shouldDoAction = userId == targetId && eventData.Amount < 0;
        if (shouldDoAction)
        {
            _animator.Animate(AnimationEvent.OnElementShow);
        }
    }

    public void DeInit()
    {
        EventController.Instance.GetEvent<Battle_PlayerHPChangedEvent>().Unsubscribe(OnPlayerHPChanged);
    }
    #endregion
}
