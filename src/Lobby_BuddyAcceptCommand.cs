/*
 * Sends a buddy accept with only the base fields; ToSFS adds nothing to them.
 */
using Sfs2X.Entities.Data;

public class Lobby_BuddyAcceptCommand : NetworkCommandBase {
	public const string CMD = "buddyAccept";


	public Lobby_BuddyAcceptCommand(int actorId) : base(actorId, CMD, true, false) {
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		return obj;
	}
}
