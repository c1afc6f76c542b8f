/*
 * Asks to use one bag item, sent by its string id under the itemId key, which
 * Lobby_UseItemFromBagEvent reads back.
 */
using Sfs2X.Entities.Data;

public class Lobby_UseItemFromBagCommand : NetworkCommandBase {
	public const string CMD = "useItemFromBag";
	public const string ItemId = "itemId";

	string _itemId;

	public Lobby_UseItemFromBagCommand(int actorId, string itemId) : base(actorId, CMD, true, false) {
		_itemId = itemId;
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		obj.PutUtfString(ItemId, _itemId);
		return obj;
	}
}
