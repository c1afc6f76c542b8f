/// <summary>
/// Wraps a Battle_PlayPlayerEffectEvent, exposing it read-only through ParentEvent after
/// construction.
/// </summary>
public class BattleLocal_PlayerSelfEffectEvent {
	public Battle_PlayPlayerEffectEvent ParentEvent { get; private set; }

	public BattleLocal_PlayerSelfEffectEvent(Battle_PlayPlayerEffectEvent parentEvent) {
		ParentEvent = parentEvent;
	}
}
