/*
 * Reads who used an item, through the literal "id" key, and the item's string id.
 */
using Sfs2X.Entities.Data;

public class Lobby_UseItemFromBagEvent {
	public int ActorId { get; private set; }
	public string ItemId { get; private set; }

	public Lobby_UseItemFromBagEvent(ISFSObject data) {
		ActorId = data.GetInt("id");
		ItemId = data.GetUtfString(Lobby_UseItemFromBagCommand.ItemId);
	}
}
