/*
 * Builds a network message asking to change a target player's HP, adding the target id and a float
 * amount to the base command fields.
 */
using Sfs2X.Entities.Data;

public class Battle_ChangePlayerHPCommand : NetworkCommandBase {
	public const string CMD = "hpChange";

	public const string DataTargetId = "targetId";
	public const string DataAmount = "amount";

	int _targetId;
	float _amount;

	public Battle_ChangePlayerHPCommand(int actorId, int targetId, float amount) : base(actorId, CMD, false, false) {
		_targetId = targetId;
		_amount = amount;
	}

	public override ISFSObject ToSFS() {
		// Base fields come first, then the two keys below.
		ISFSObject obj = base.ToSFS();
		obj.PutInt(DataTargetId, _targetId);
		obj.PutFloat(DataAmount, _amount);
		return obj;
	}
}
