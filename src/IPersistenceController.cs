/// <summary>
/// Marks the file store; nothing uses it through this type.
/// </summary>
public interface IPersistenceController
{
}
