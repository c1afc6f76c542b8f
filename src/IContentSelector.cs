/// <summary>
/// Marks a selector that pages through items; nothing uses it through this type.
/// </summary>
public interface IContentSelector<T> where T : IContentSelectorItem
{
}
