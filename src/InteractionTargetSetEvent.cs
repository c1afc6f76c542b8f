/// <summary>
/// Pairs an actor id with the interactable it now targets; both are fixed at construction.
/// </summary>
public class InteractionTargetSetEvent {
	public int ActorId { get; private set; }
	public IInteractable Interactable { get; private set; }

	public InteractionTargetSetEvent(int actorId, IInteractable interactable) {
		ActorId = actorId;
		Interactable = interactable;
	}
}
