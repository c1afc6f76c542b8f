/*
 * Shows chat messages from a chat model as pooled message widgets under one anchor and sends typed
 * text back to the model. Init subscribes to the model, the scroll timer and both buttons, and
 * DeInit undoes each of these, recycles every shown message and disposes the pool, so the two must
 * be called in pairs. Each incoming message spawns a widget and keeps at most ten on screen by
 * recycling the oldest. It also arms a timer that, advanced from Update, snaps the scroll to the
 * bottom.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ChatView : MonoBehaviour
{
    public const int MessagesLimit = 10;
    public const float ResetScrollPositionDelay = 0.05f;

    [SerializeField]
    private ChatController _parentController;

    [SerializeField]
    private ChatMessage _chatMessagePrefab;

    [SerializeField]
    private Transform _chatMessageAnchor;

    [SerializeField]
    private ScrollRect _chatMessageScroll;

    [SerializeField]
    private InputField _sendField;

    [SerializeField]
    private Button _sendButton;

    [SerializeField]
    private Button _closeButton;

    /// <summary>
    /// Spawns and recycles message widgets; it is disposed only in DeInit, after all live messages
    /// have been recycled.
    /// </summary>
    private ObjectPool _chatMessagePool = new ObjectPool();
    private SimpleTimer _resetTimer = new SimpleTimer();

    private ChatModel _chatModel;
    /// <summary>
    /// Shown messages in arrival order, oldest at index 0, which is the one the overflow step
    /// removes.
    /// </summary>
    private readonly List<ChatMessage> _chatMessages = new List<ChatMessage>();

    #region Unity
    public void Init(ChatModel chatModel)
    {
        _chatModel = chatModel;
        _chatModel.MessageAdded += OnMessageAdded;

        _resetTimer.Fired += OnResetTimerFired;

        _sendButton.onClick.AddListener(SendButtonHandler);
        _closeButton.onClick.AddListener(CloseButtonHandler);
    }

    private void SendButtonHandler()
    {
        // The model decides what happens to the text; the field is cleared afterwards whatever it
        // held, including empty text.
        _chatModel.SendMessage(_sendField.text);
        ClearSendField();
    }

    private void CloseButtonHandler()
    {
        _parentController.Hide(false);
    }

    private void ClearSendField()
    {
        _sendField.text = string.Empty;
    }

    private void OnMessageAdded(int actorId, string modelId, string nick, string message)
    {
        var chatMessage = _chatMessagePool.Spawn(_chatMessagePrefab.gameObject).GetComponent<ChatMessage>();
        chatMessage.transform.SetParent(_chatMessageAnchor);

        _resetTimer.FireAfter(ResetScrollPositionDelay);

        // Local transform is reset after reparenting so a recycled widget keeps no scale, position
        // or rotation from its earlier use.
        chatMessage.transform.localScale = Vector3.one;
        chatMessage.transform.localPosition = Vector3.zero;
        chatMessage.transform.localRotation = Quaternion.identity;

        var itemInfo = EntryPoint.Instance.ItemInfoProvider.GetItemInfo(modelId);
        var itemPicture = itemInfo.itemPicture;
        chatMessage.Init(actorId, itemPicture, nick, message);

        _chatMessages.Add(chatMessage);

        // Example: with ten shown, the eleventh pushes Count to 11, so the widget at index 0 is
        // recycled and removed, leaving ten.
        var isOverflow = _chatMessages.Count > MessagesLimit;
        if (isOverflow)
        {
            var recycleTarget = _chatMessages[0];
            recycleTarget.gameObject.Recycle();
            _chatMessages.RemoveAt(0);
        }
    }

    private void OnResetTimerFired()
    {
        // In a ScrollRect a vertical normalized position of 0 is the bottom, so the newest message
        // comes into view.
        _chatMessageScroll.verticalNormalizedPosition = 0.0f;
    }

    private void Update()
    {
        // The timer has no clock of its own; it advances only while this component's Update runs.
        _resetTimer.Update();
    }

    public void DeInit()
    {
        _chatModel.MessageAdded -= OnMessageAdded;

        _resetTimer.Fired -= OnResetTimerFired;

        _sendButton.onClick.RemoveListener(SendButtonHandler);
        _closeButton.onClick.RemoveListener(CloseButtonHandler);

        _chatMessages.ForEach(chatMessage => chatMessage.gameObject.Recycle());
        _chatMessages.Clear();

        _chatMessagePool.Dispose();
    }
    #endregion
}
