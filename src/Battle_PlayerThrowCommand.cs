/*
 * Builds a throw message from a start position and a direction. Each is packed as three floats in
 * x, y, z order when the command is constructed.
 */
using UnityEngine;

using Sfs2X.Entities.Data;

public class Battle_PlayerThrowCommand : NetworkCommandBase {
	public const string CMD = "throwWeapon";
	public const string DataPosition = "position";
	public const string DataDirection = "direction";

	ISFSArray _position;
	ISFSArray _direction;

	/// <summary>
	/// The direction is sent as given; nothing here normalises it.
	/// </summary>
	public Battle_PlayerThrowCommand(int actorId, Vector3 position, Vector3 direction) : base(actorId, CMD, false, false) {
		_position = new SFSArray();
		_position.AddFloat(position.x);
		_position.AddFloat(position.y);
		_position.AddFloat(position.z);
		_direction = new SFSArray();
		_direction.AddFloat(direction.x);
		_direction.AddFloat(direction.y);
		_direction.AddFloat(direction.z);
	}

	public override ISFSObject ToSFS() {
		ISFSObject obj = base.ToSFS();
		obj.PutSFSArray(DataPosition, _position);
		obj.PutSFSArray(DataDirection, _direction);
		return obj;
	}
}
