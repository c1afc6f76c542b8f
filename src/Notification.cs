/*
 * Reveals the notification through its show animation, while hiding skips the animation and takes
 * effect at once.
 */
using UnityEngine;

public class Notification : MonoBehaviour
{
    [SerializeField]
    private WidgetAnimator _widgetAnimator;

    public void ShowNotification()
    {
        _widgetAnimator.Animate(AnimationEvent.OnElementShow);
    }

    public void HideNotification()
    {
        _widgetAnimator.AnimateImmediate(AnimationEvent.OnElementHide);
    }
}
