/// <summary>
/// Looks up the display data of an item by its product id.
/// </summary>
public interface IItemInfoProvider
{
    ItemInfo GetItemInfo(string itemId);
}
