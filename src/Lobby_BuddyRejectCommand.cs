/*
 * Sends a buddy reject carrying only the base fields; no target or extra data is added.
 */
using Sfs2X.Entities.Data;

public class Lobby_BuddyRejectCommand : NetworkCommandBase {
	public const string CMD = "buddyReject";


	public Lobby_BuddyRejectCommand(int actorId) : base(actorId, CMD, true, false) {
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		return obj;
	}
}
