/*
 * Links battle chat to the server. It sends the local user's messages with their id, nick and
 * model id, and forwards incoming public messages to MessageAdded unless they contain a pair of
 * square brackets.
 */
using Sfs2X.Entities.Data;
using System;
using System.Text.RegularExpressions;

public class ChatModel
{
    public event Action<int, string, string, string> MessageAdded = (int a, string b, string c, string d) => { };

    private NetworkFacade _connection = null;

    public void Init(NetworkFacade connection)
    {
        _connection = connection;

        EventController.Instance.GetEvent<Battle_UserPublicMessageEvent>().Subscribe(OnUserPublicMessage);
    }

    public void DeInit()
    {
        EventController.Instance.GetEvent<Battle_UserPublicMessageEvent>().Unsubscribe(OnUserPublicMessage);
    }

    public void SendMessage(string message)
    {
        // Null or empty messages are silently not sent.
        if (ValidateMessage(message))
        {
            int id = EntryPoint.Instance.UserModel.Id;
            // Nick and model id come from the "publicInfo" object in the facade's UserData, not
            // from the user model.
            ISFSObject userData = EntryPoint.Instance.NetworkFacade.UserData;
            ISFSObject publicInfo = userData.GetSFSObject("publicInfo");
            string nick = PublicInfoHelper.GetNickFromPublicInfo(publicInfo);
            string modelId = PublicInfoHelper.GetModelIdFromPublicInfo(publicInfo);
            var command = new Battle_UserPublicMessageCommand(id, modelId, nick, message);
            _connection.SendCommand(command);
        }
    }

    private void OnUserPublicMessage(Battle_UserPublicMessageEvent data)
    {
        // Any text with "[" later followed by "]" counts as technical and is dropped; "[x]" and
        // "hi [] there" both match.
        bool isTechnicalMessage = Regex.IsMatch(data.Message, "\\[(.*)\\]");

        if (isTechnicalMessage)
        {
            return;
        }

        MessageAdded(data.ActorId, data.ModelId, data.Nick, data.Message);
    }

    private bool ValidateMessage(string source)
    {
        return !string.IsNullOrEmpty(source);
    }
}
