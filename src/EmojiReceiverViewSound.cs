/*
 * Plays a click sound when an emoji sent by the local player comes back from the model, judged by
 * comparing its actor id with the local user id; emojis from other actors make no sound. Init
 * subscribes to the model and DeInit unsubscribes.
 */
using UnityEngine;

public class EmojiReceiverViewSound : MonoBehaviour
{
    public const string ClipName = "button_click";
    public const string ChannelName = "channel_click";

    private ISoundManager _soundManager;
    private EmojiModel _emojiModel;

    #region Public
    public void Init(ISoundManager soundManager, EmojiModel emojiModel)
    {
        _soundManager = soundManager;
        _emojiModel = emojiModel;

        _emojiModel.EmojiAdded += OnEmojiAdded;
    }

    private void OnEmojiAdded(int actorId, string modelId, string nick, string emojiId)
    {
        var isThisPlayerEmoji = EntryPoint.Instance.UserModel.Id == actorId;
        if (isThisPlayerEmoji)
        {
            _soundManager.PlaySound(ChannelName, ClipName, false);
        }
    }

    public void DeInit()
    {
        _emojiModel.EmojiAdded -= OnEmojiAdded;
    }
    #endregion
}
