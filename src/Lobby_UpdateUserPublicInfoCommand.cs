using Sfs2X.Entities.Data;

/// <summary>
/// Sends the profile as a nested publicInfo object, the same layout the get-info reply uses.
/// </summary>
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
		ISFSObject userParams = new SFSObject();
		// These literals must match the DataNick, DataColor, DataModelId and DataPublicInfo
		// constants of Lobby_GetUserPublicInfoCommand.
		userParams.PutUtfString("nick", _nick);
		userParams.PutFloat("color", _colorIndex);
		userParams.PutUtfString("modelId", _modelId);
		obj.PutSFSObject("publicInfo", userParams);
		return obj;
	}
}
