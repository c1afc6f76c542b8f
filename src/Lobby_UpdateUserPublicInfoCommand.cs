/*
 * Sends the user's nick, color index and model id nested in a publicInfo object, using the key
 * names defined on Lobby_GetUserPublicInfoCommand.
 */
using Sfs2X.Entities.Data;

public class Lobby_UpdateUserPublicInfoCommand : NetworkCommandBase {
	public const string CMD = "updateUserPublicInfo";

	string _nick;
	float _colorIndex;
	string _modelId;

	public Lobby_UpdateUserPublicInfoCommand(int actorId, string nick, float colorIndex, string modelId) : base(actorId, CMD, true, false) {
		_nick = nick;
		_colorIndex = colorIndex;
		_modelId = modelId;
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		// The three values go into a child object rather than the top level, matching the
		// publicInfo nesting that the info reply is read from.
		ISFSObject userParams = new SFSObject();
		userParams.PutUtfString(Lobby_GetUserPublicInfoCommand.DataNick, _nick);
		userParams.PutFloat(Lobby_GetUserPublicInfoCommand.DataColor, _colorIndex);
		userParams.PutUtfString(Lobby_GetUserPublicInfoCommand.DataModelId, _modelId);
		obj.PutSFSObject(Lobby_GetUserPublicInfoCommand.DataPublicInfo, userParams);
		return obj;
	}
}
