/*
 * Packs a player's position, rotation and timestamp into a network command. Each vector becomes a
 * three-float array in x, y, z order, and the rotation is sent as Euler angles in degrees.
 */
using UnityEngine;

using Sfs2X.Entities.Data;

public class Battle_ChangePlayerLocationCommand : NetworkCommandBase {
	public const string CMD = "location";

	public const string DataPosition = "position";
	public const string DataRotation = "rotation";
	public const string DataTimeStamp = "timeStamp";

	ISFSArray _position;
	ISFSArray _rotation;
	float _timeStamp;

	/// <summary>
	/// Values are copied into the arrays here, so later movement of the player does not change a
	/// command that is already built.
	/// </summary>
	public Battle_ChangePlayerLocationCommand(int actorId, Vector3 position, Quaternion rotation, float timeStamp) : base(actorId, CMD, false, false) {
		_position = new SFSArray();
		_position.AddFloat(position.x);
		_position.AddFloat(position.y);
		_position.AddFloat(position.z);
		Vector3 euler = rotation.eulerAngles;
		_rotation = new SFSArray();
		_rotation.AddFloat(euler.x);
		_rotation.AddFloat(euler.y);
		_rotation.AddFloat(euler.z);
		_timeStamp = timeStamp;
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		obj.PutSFSArray(DataPosition, _position);
		obj.PutSFSArray(DataRotation, _rotation);
		obj.PutFloat(DataTimeStamp, _timeStamp);
		return obj;
	}
}
