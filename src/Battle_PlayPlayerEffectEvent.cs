/*
 * Parses a request to play a visual effect on a player and packs the effect type, the free-form
 * custom string and the custom position into a BattleEffectData. The BattleEffectData type holds
 * that triple as read-only properties, so it can be passed around apart from the actor id.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class Battle_PlayPlayerEffectEvent {
    public int ActorId { get; private set; }

    public BattleEffectData Effect { get; private set; }

    public Battle_PlayPlayerEffectEvent(ISFSObject data) {
        ActorId = data.GetInt("id");

        // The cast accepts any integer, so the value read here need not be one of the named
        // Battle_EffectType members.
        Battle_EffectType effectType = (Battle_EffectType)data.GetInt("effectType");
        string effectCustomData = data.GetUtfString("effectCustomData");
        ISFSArray effectCustomPosition = data.GetSFSArray("effectCustomPosition");

        // The "effectCustomPosition" array must be present and hold at least three floats, read as
        // x, y, z.
        Vector3 customPosition = new Vector3(effectCustomPosition.GetFloat(0), effectCustomPosition.GetFloat(1), effectCustomPosition.GetFloat(2));

        Effect = new BattleEffectData(effectType, effectCustomData, customPosition);
    }
}

public class BattleEffectData {
    public Battle_EffectType EffectType { get; private set; }
    public string EffectCustomData { get; private set; }
    public Vector3 EffectCustomPosition { get; private set; }

    public BattleEffectData(Battle_EffectType effectType, string effectCustomData, Vector3 effectCustomPosition) {
        EffectType = effectType;
        EffectCustomData = effectCustomData;
        EffectCustomPosition = effectCustomPosition;
    }
}
