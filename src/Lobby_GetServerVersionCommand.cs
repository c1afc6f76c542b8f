/*
 * Asks for the server version with an empty payload; the reply key is defined here for
 * Lobby_GetServerVersionEvent to use.
 */
using Sfs2X.Entities.Data;

public class Lobby_GetServerVersionCommand : NetworkCommandBase {
	public const string CMD = "getServerVersion";

	public const string DataServerVersion = "serverVersion";


	public Lobby_GetServerVersionCommand(int actorId) : base(actorId, CMD, true, false) {
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		return obj;
	}
}
