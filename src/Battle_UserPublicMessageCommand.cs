/*
 * Sends a public message together with the sender's nick and model id as three UTF strings;
 * Battle_UserPublicMessageEvent reads the same keys back.
 */
using Sfs2X.Entities.Data;

public class Battle_UserPublicMessageCommand : NetworkCommandBase {
	public const string CMD = "publicMessage";

	public const string DataNick = "nick";
	public const string DataMessage = "message";
	public const string DataModelId = "modelId";

	string _message;
	string _nick;
	string _modelId;

	/// <summary>
	/// The parameter order differs from the field order: modelId comes before nick and message.
	/// </summary>
	public Battle_UserPublicMessageCommand(int actorId, string modelId, string nick, string message) : base(actorId, CMD, false, true) {
		_modelId = modelId;
		_message = message;
		_nick = nick;
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		obj.PutUtfString(DataNick, _nick);
		obj.PutUtfString(DataMessage, _message);
		obj.PutUtfString(DataModelId, _modelId);
		return obj;
	}
}
