/*
 * Accepts the server data but keeps none of it.
 */
using Sfs2X.Entities.Data;

public class Lobby_FlushPendingAcceptsEvent {

	public Lobby_FlushPendingAcceptsEvent(ISFSObject data) {
	}
}
