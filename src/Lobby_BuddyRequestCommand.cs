/*
 * Sends a buddy request that names the accepting user's id and the requestor's nick, each added
 * under its own key after the base fields.
 */
using Sfs2X.Entities.Data;

public class Lobby_BuddyRequestCommand : NetworkCommandBase {
	public const string CMD = "buddyRequest";

	public const string DataAcceptorId = "acceptorId";
	public const string DataRequestorNick = "requestorNick";

	int _acceptorId;
	string _requestorNick;

	/// <summary>
	/// acceptorId is sent in addition to the actorId handed to the base.
	/// </summary>
	public Lobby_BuddyRequestCommand(int actorId, int acceptorId, string requestorNick) : base(actorId, CMD, true, false) {
		_acceptorId = acceptorId;
		_requestorNick = requestorNick;
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		obj.PutInt(DataAcceptorId, _acceptorId);
		obj.PutUtfString(DataRequestorNick, _requestorNick);
		return obj;
	}
}
