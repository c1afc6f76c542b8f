using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialog behind GameUIController.ShowConfirmationWindow. Closing it by either button (or the
/// back key) runs the matching action once.
/// </summary>
public class ConfirmationWindow : UIWindowBase
{
    [SerializeField] private Text _titleText;
    [SerializeField] private Text _messageText;
    [SerializeField] private Button _acceptButton;
    [SerializeField] private Button _declineButton;

    private Action _onAccept;
    private Action _onDecline;

    protected override void Awake()
    {
        base.Awake();
        _acceptButton.onClick.AddListener(AcceptButtonHandler);
        _declineButton.onClick.AddListener(DeclineButtonHandler);
    }

    /// <summary>
    /// An unknown key comes back from LocalizationManager unchanged, so a message that is already
    /// final text is shown as given.
    /// </summary>
    public void Init(string titleKey, string message, Action onAccept, Action onDecline)
    {
        _titleText.text = LocalizationManager.Instance.GetLocalization(titleKey);
        _messageText.text = LocalizationManager.Instance.GetLocalization(message);
        _onAccept = onAccept;
        _onDecline = onDecline;
        _declineButton.gameObject.SetActive(onDecline != null);
    }

    /// <summary>
    /// Back declines, or accepts when the dialog has only the accept button.
    /// </summary>
    public override void OnBackPressed()
    {
        base.OnBackPressed();
        Close(_onDecline ?? _onAccept);
    }

    private void AcceptButtonHandler()
    {
        Close(_onAccept);
    }

    private void DeclineButtonHandler()
    {
        Close(_onDecline);
    }

    /// <summary>
    /// Hides first and forgets both actions, so the action runs once and may open another dialog.
    /// </summary>
    private void Close(Action action)
    {
        _onAccept = null;
        _onDecline = null;
        gameObject.SetActive(false);
        if (action != null)
        {
            action();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _acceptButton.onClick.RemoveListener(AcceptButtonHandler);
        _declineButton.onClick.RemoveListener(DeclineButtonHandler);
    }
}
