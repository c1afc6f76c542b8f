/*
 * Emoji picker that forwards the chosen id and then blocks further picks for a cooldown. A click
 * on any widget locks every widget, starts a two-second timer driven from Update and raises
 * Clicked. When the timer fires, all widgets are unlocked. Init links the widgets and starts them
 * unlocked, and DeInit unlinks them.
 */
using System;
using UnityEngine;

public class EmojiSenderView : MonoBehaviour
{
    public const float EmojiCooldownTime = 2f;

    public event Action<string> Clicked = delegate { };

    [SerializeField]
    private EmojiActivatorWidget[] _emojiWidgets;

    private SimpleTimer _resetTimer = new SimpleTimer();

    #region Unity
    public void Init()
    {
        _resetTimer.Fired += OnResetTimerFired;

        LinkEmojiWidgets();
        UnlockEmojiWidgets();
    }

    private void LinkEmojiWidgets()
    {
        var length = _emojiWidgets.Length;
        for (int j = 0; j < length; j++)
        {
            var widget = _emojiWidgets[j];
            widget.Init();
            widget.Clicked += OnEmojiClicked;
        }
    }

    private void UnLinkEmojiWidgets()
    {
        var length = _emojiWidgets.Length;
        for (int j = 0; j < length; j++)
        {
            var widget = _emojiWidgets[j];
            widget.Clicked -= OnEmojiClicked;
            widget.DeInit();
        }
    }

    private void OnEmojiClicked(string emojiId)
    {
        // Locking before raising Clicked means handlers already see the widgets disabled.
        LockEmojiWidgets();

        // The cooldown elapses only while this component updates, so while it is disabled the
        // widgets stay locked.
        _resetTimer.FireAfter(EmojiCooldownTime);

        Clicked(emojiId);
    }

    private void LockEmojiWidgets()
    {
        var length = _emojiWidgets.Length;
        for (int j = 0; j < length; j++)
        {
            var widget = _emojiWidgets[j];
            widget.Interactable = false;
        }
    }

    private void UnlockEmojiWidgets()
    {
        var length = _emojiWidgets.Length;
        for (int j = 0; j < length; j++)
        {
            var widget = _emojiWidgets[j];
            widget.Interactable = true;
        }
    }

    private void OnResetTimerFired()
    {
        UnlockEmojiWidgets();
    }

    private void Update()
    {
        _resetTimer.Update();
    }

    public void DeInit()
    {
        _resetTimer.Fired -= OnResetTimerFired;

        UnLinkEmojiWidgets();
    }
    #endregion
}
