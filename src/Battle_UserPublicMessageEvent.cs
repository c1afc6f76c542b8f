/*
 * Parses a public message from server data, taking the nick, message and model id keys from
 * Battle_UserPublicMessageCommand and the actor id from the literal "id" key.
 */
using Sfs2X.Entities.Data;

public class Battle_UserPublicMessageEvent {
	public int ActorId { get; private set; }
	public string Nick { get; private set; }
	public string Message { get; private set; }
	public string ModelId { get; private set; }

	public Battle_UserPublicMessageEvent(ISFSObject data) {
		ActorId = data.GetInt("id");
		Nick = data.GetUtfString(Battle_UserPublicMessageCommand.DataNick);
		Message = data.GetUtfString(Battle_UserPublicMessageCommand.DataMessage);
		ModelId = data.GetUtfString(Battle_UserPublicMessageCommand.DataModelId);
	}
}
