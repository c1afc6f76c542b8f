/*
 * Carries emojis over public battle messages: an id is sent wrapped in square brackets, and any
 * incoming public message holding a bracketed part is reported as an emoji. Init subscribes to the
 * public message event and DeInit unsubscribes it.
 */
using System;
using System.Text.RegularExpressions;

using Sfs2X.Entities.Data;

public class EmojiModel
{
    public event Action<int, string, string, string> EmojiAdded = delegate { };

    /// <summary>
    /// The group is greedy, so "[a] x [b]" yields "a] x [b", and the match need not start at the
    /// beginning of the message.
    /// </summary>
    public const string EmojiUnpackingFormat = "\\[(.*)\\]";
    public const string EmojiPackingFormat = "[{0}]";

    private NetworkFacade _connection;

    #region Public
    public void Init(NetworkFacade connection)
    {
        _connection = connection;

        EventController.Instance.GetEvent<Battle_UserPublicMessageEvent>().Subscribe(OnUserPublicMessage);
    }

    public void SendEmoji(string emojiId)
    {
        // Null or empty ids are dropped without sending.
        var isValidEvent = ValidateEmoji(emojiId);
        if (isValidEvent)
        {
            // Example: id "smile" becomes the message "[smile]".
            var messageSource = string.Format(EmojiPackingFormat, emojiId);

            // The sender's id, nick and model id come from the local user and its network user
            // data, not from the connection passed to Init.
            var actorId = EntryPoint.Instance.UserModel.Id;
            var userData = EntryPoint.Instance.NetworkFacade.UserData;
            var publicInfo = userData.GetSFSObject("publicInfo");
            var nick = PublicInfoHelper.GetNickFromPublicInfo(publicInfo);
            var modelId = PublicInfoHelper.GetModelIdFromPublicInfo(publicInfo);

            var command = new Battle_UserPublicMessageCommand(actorId, modelId, nick, messageSource);
            _connection.SendCommand(command);
        }
    }
    #endregion

    #region Private
    private bool ValidateEmoji(string source)
    {
        return !string.IsNullOrEmpty(source);
    }
    #endregion

    #region Unity
    private void OnUserPublicMessage(Battle_UserPublicMessageEvent data)
    {
        var emojiRegex = new Regex(EmojiUnpackingFormat);
        var emojiMatch = emojiRegex.Match(data.Message);

        var isValidEmojiMessage = emojiMatch.Success;

        if (!isValidEmojiMessage)
        {
            return;
        }

        var emojiId = emojiMatch.Groups[1].Value;
        EmojiAdded(data.ActorId, data.ModelId, data.Nick, emojiId);
    }

    public void DeInit()
    {
        EventController.Instance.GetEvent<Battle_UserPublicMessageEvent>().Unsubscribe(OnUserPublicMessage);
    }
    #endregion
}
