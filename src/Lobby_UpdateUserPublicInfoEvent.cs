/*
 * The reply's data is ignored; the constructor reads no fields.
 */
using Sfs2X.Entities.Data;

public class Lobby_UpdateUserPublicInfoEvent {
	public Lobby_UpdateUserPublicInfoEvent(ISFSObject data) {
	}
}
