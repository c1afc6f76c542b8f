/// <summary>
/// Pairs an actor id with the weapon info that was equipped, both fixed at construction.
/// </summary>
public class WeaponEquippedEvent {
	public int ActorId { get; private set; }
	public WeaponInfo Weapon { get; private set; }

	public WeaponEquippedEvent(int actorId, WeaponInfo weapon) {
		ActorId = actorId;
		Weapon = weapon;
	}
}
