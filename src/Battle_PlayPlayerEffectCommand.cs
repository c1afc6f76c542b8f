/*
 * Serialises a player effect into a network command: the effect type as an int, a custom string,
 * and a custom position as a three-float array in x, y, z order.
 */
using UnityEngine;

using Sfs2X.Entities.Data;

public class Battle_PlayPlayerEffectCommand : NetworkCommandBase {
	public const string CMD = "effect";

	public const string EffectType = "effectType";
	public const string EffectCustomData = "effectCustomData";
	public const string EffectCustomPosition = "effectCustomPosition";

	BattleEffectData _battleEffectData;

	public Battle_PlayPlayerEffectCommand(int actorId, BattleEffectData battleEffectData) : base(actorId, CMD, false, true) {
		_battleEffectData = battleEffectData;
	}

	/// <summary>
	/// The effect data is read here at send time, not in the constructor, so the message reflects
	/// the data as it stands when ToSFS runs.
	/// </summary>
	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();

		obj.PutInt(EffectType, (int)_battleEffectData.EffectType);
		obj.PutUtfString(EffectCustomData, _battleEffectData.EffectCustomData);
		ISFSArray position = new SFSArray();
		position.AddFloat(_battleEffectData.EffectCustomPosition.x);
		position.AddFloat(_battleEffectData.EffectCustomPosition.y);
		position.AddFloat(_battleEffectData.EffectCustomPosition.z);
		obj.PutSFSArray(EffectCustomPosition, position);

		return obj;
	}
}
