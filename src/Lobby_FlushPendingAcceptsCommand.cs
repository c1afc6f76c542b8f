/*
 * Sends a flush-pending-accepts request; the message holds only the base command fields.
 */
using Sfs2X.Entities.Data;

public class Lobby_FlushPendingAcceptsCommand : NetworkCommandBase {
	public const string CMD = "flushPendingAccepts";


	public Lobby_FlushPendingAcceptsCommand(int actorId) : base(actorId, CMD, true, false) {
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		return obj;
	}
}
