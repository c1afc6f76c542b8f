/*
 * A pop-up placed over a widget that shows a title, a button label and an action. It hides
 * HangingTime seconds after Show through a timer that Update ticks, or as soon as its button has
 * run the action. It is shown and hidden through the canvas group's alpha and raycast blocking
 * rather than by deactivating the object, so Update keeps ticking the timer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MagicTooltip : MonoBehaviour
{
    public const float HangingTime = 2f;

    [SerializeField] private Transform _topAnchor;
    [SerializeField] private CanvasGroup _wrapper;
    [SerializeField] private Text _titleText;
    [SerializeField] private Text _buttonText; 
    [SerializeField] private Button _actionButton;

    private Action _associatedAction;
    private SimpleTimer _expireTimer = new SimpleTimer();

    private void Awake()
    {
        _actionButton.onClick.AddListener(ActionButtonHandler);

        _expireTimer.Fired += Hide;
    }

    public void Show(string title, string buttonTitle, Action action, Transform targetTransform, bool preventClick = false)
    {
        // Parenting to the target and zeroing the local position moves the tooltip onto the
        // widget. SetParent keeps world position by default, so after reparenting to _topAnchor it
        // stays there.
        transform.SetParent(targetTransform);
        transform.localPosition = Vector3.zero;
        transform.SetParent(_topAnchor);

        _titleText.text = title;
        _buttonText.text = buttonTitle;

        _associatedAction = action;
        // With preventClick true the button is disabled, so the action cannot run.
        _actionButton.interactable = !preventClick;

        _expireTimer.FireAfter(HangingTime);

        _wrapper.alpha = 1f;
        _wrapper.blocksRaycasts = true;
    }

    public void Hide()
    {
        _wrapper.alpha = 0f;
        _wrapper.blocksRaycasts = false;
    }


    private void Update()
    {
        _expireTimer.Update();
    }

    private void ActionButtonHandler()
    {
        // The action runs before Hide.
        _associatedAction();
        Hide();
    }

    private void OnDestroy()
    {
        _actionButton.onClick.RemoveListener(ActionButtonHandler);

        _expireTimer.Fired -= Hide;
    }
}
