/// <summary>
/// An item a selector can show; the hash identifies it for preselection.
/// </summary>
public interface IContentSelectorItem
{
    string GetUniqueHash();
}
