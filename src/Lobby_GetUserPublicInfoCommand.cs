/*
 * Requests another user's public info by target id, and defines the key names used both for the
 * reply and for updating one's own info.
 */
using Sfs2X.Entities.Data;

public class Lobby_GetUserPublicInfoCommand : NetworkCommandBase {
	public const string CMD = "getUserPublicInfo";

	public const string DataTargetId = "targetId";

	/// <summary>
	/// Reply keys; Lobby_UpdateUserPublicInfoCommand reuses publicInfo, nick, color and modelId to
	/// build its payload.
	/// </summary>
	public const string DataPublicInfo = "publicInfo";
	public const string DataNick = "nick";
	public const string DataColor = "color";
	public const string DataModelId = "modelId";
	public const string DataStatistics = "statistics";
	public const string DataGold = "gold";
	public const string DataBag = "bag";

	public const string DataStatistics_Kills = "kills";
	public const string DataStatistics_Deaths = "deaths";

	public const string DataBag_ItemId = "itemId";
	public const string DataBag_ItemAmount = "itemAmount";

	public const string DataBuddyRequest = "buddyRequest";

	int _targetId;

	public Lobby_GetUserPublicInfoCommand(int actorId, int targetId) : base(actorId, CMD, true, false) {
		_targetId = targetId;
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		// Only the target id is sent; Lobby_GetUserPublicInfoEvent reads the user id back from
		// this same key in the reply.
		obj.PutInt(DataTargetId, _targetId);
		return obj;
	}
}
