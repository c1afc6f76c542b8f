/*
 * Parses a kill notification: "id" holds the actor, targetId holds the victim, and each nickname
 * is read through PublicInfoHelper from that player's own public-info object.
 */
using Sfs2X.Entities.Data;

public class Battle_PlayerDeadEvent {
    public const string CMD = "playerDead";

    public const string DataTargetId = "targetId";
    public const string DataActorPublicInfo = "actorPublicInfo";
    public const string DataTargetPublicInfo = "targetPublicInfo";
    public int ActorId { get; private set; }
    public int TargetId { get; private set; }
    public string ActorNick { get; private set; }
    public string TargetNick { get; private set; }

    public Battle_PlayerDeadEvent(ISFSObject data) {
        // The actor key is the literal "id", as in the other battle events, so it has no Data
        // constant.
        ActorId = data.GetInt("id");
        TargetId = data.GetInt(DataTargetId);
        ISFSObject actorInfo = data.GetSFSObject(DataActorPublicInfo);
        ISFSObject targetInfo = data.GetSFSObject(DataTargetPublicInfo);
        ActorNick = PublicInfoHelper.GetNickFromPublicInfo(actorInfo);
        TargetNick = PublicInfoHelper.GetNickFromPublicInfo(targetInfo);
    }
}
