/*
 * Reads the server version as a float from the reply's serverVersion key.
 */
using Sfs2X.Entities.Data;

public class Lobby_GetServerVersionEvent {
	public float ServerVersion { get; private set; }

	public Lobby_GetServerVersionEvent(ISFSObject data) {
		ServerVersion = data.GetFloat(Lobby_GetServerVersionCommand.DataServerVersion);
	}
}
