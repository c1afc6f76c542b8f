/*
 * Plays a chat notification sound for each new chat message, but only while the chat is hidden. It
 * tracks visibility through the chat controller's shown and hidden events and listens to the model
 * for messages. Init and DeInit add and remove the same three handlers.
 */
using UnityEngine;

public class ChatViewSound : MonoBehaviour
{
    public const string ChatNotificationChannelName = "chat";
    public const string MessageAddedClipName = "message_added";

    private ISoundManager _soundManager;
    private ChatController _chatController;
    private ChatModel _chatModel;
    /// <summary>
    /// Starts false, so messages that arrive before any ChatShown event do play the sound.
    /// </summary>
    private bool _isChatShown;

    #region Unity

    public void Init(ISoundManager soundManager, ChatController chatController, ChatModel chatModel)
    {
        _soundManager = soundManager;
        _chatController = chatController;
        _chatModel = chatModel;

        _chatController.ChatShown += OnChatShown;
        _chatController.ChatHidden += OnChatHidden;

        _chatModel.MessageAdded += OnMessageAdded;
    }

    private void OnMessageAdded(int actorId, string itemModelId, string nick, string message)
    {
        var shouldPlaySound = !_isChatShown;

        if (shouldPlaySound)
        {
            var channelName = SoundModifier.GetModifiedChannelName(ChatNotificationChannelName, SoundModifier.DefaultChannelId);
            var clipName = SoundModifier.GetModifiedClipName(MessageAddedClipName, 1);
            // The modified clip name is prefixed with "chat_" before playing; the channel name is
            // used as modified.
            _soundManager.PlaySound(channelName, "chat_" + clipName, false);
        }
    }

    private void OnChatShown()
    {
        _isChatShown = true;
    }

    private void OnChatHidden()
    {
        _isChatShown = false;
    }

    public void DeInit()
    {
        _chatController.ChatShown -= OnChatShown;
        _chatController.ChatHidden -= OnChatHidden;

        _chatModel.MessageAdded -= OnMessageAdded;
    }
    #endregion
}
