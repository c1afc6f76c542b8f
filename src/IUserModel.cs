/// <summary>
/// Marks the player's profile store; nothing uses it through this type.
/// </summary>
public interface IUserModel
{
}
