/*
 * Wraps one button that stands for a configured emoji id and raises Clicked with that id on each
 * press. Interactable passes straight through to the button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EmojiActivatorWidget : MonoBehaviour
{
    /// <summary>
    /// The empty default delegate lets Clicked be raised with no subscribers.
    /// </summary>
    public event Action<string> Clicked = delegate { };

    [SerializeField]
    private Button _actionButton;

    [SerializeField]
    private string _emojiId;

    public bool Interactable
    {
        get { return _actionButton.interactable; }
        set { _actionButton.interactable = value; }
    }

    #region Unity
    public void Init()
    {
        _actionButton.onClick.AddListener(ActionButtonClickHandler);
    }

    private void ActionButtonClickHandler()
    {
        Clicked(_emojiId);
    }

    public void DeInit()
    {
        _actionButton.onClick.RemoveListener(ActionButtonClickHandler);
    }
    #endregion
}
