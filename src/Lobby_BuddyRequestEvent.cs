/*
 * Reads nothing from the data passed in and exposes no properties.
 */
using Sfs2X.Entities.Data;

public class Lobby_BuddyRequestEvent {

	public Lobby_BuddyRequestEvent(ISFSObject data) {
	}
}
