/// <summary>
/// A battle object the unit can use when it stands at it.
/// </summary>
public interface IInteractable
{
    void Interact();
}
