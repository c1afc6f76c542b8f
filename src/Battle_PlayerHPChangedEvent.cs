/*
 * Parses a health-change message: the player who caused it ("id"), the player affected
 * ("targetId"), and the amount as a float.
 */
using Sfs2X.Entities.Data;

public class Battle_PlayerHPChangedEvent {
    public int ActorId { get; private set; }
    public int TargetId { get; private set; }
    public float Amount { get; private set; }

    public Battle_PlayerHPChangedEvent(ISFSObject data) {
        ActorId = data.GetInt("id");
        TargetId = data.GetInt("targetId");
        Amount = data.GetFloat("amount");
    }
}
