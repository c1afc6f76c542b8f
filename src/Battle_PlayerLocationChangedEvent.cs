/*
 * Parses a movement update for one player: its id, a position, an Euler rotation in degrees
 * converted to a Quaternion, and a timestamp.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class Battle_PlayerLocationChangedEvent {
    public int ActorId { get; private set; }
    public Vector3 Position { get; private set; }
    public Quaternion Rotation { get; private set; }
    public float TimeStamp { get; private set; }

    public Battle_PlayerLocationChangedEvent(ISFSObject data)
	{
        ActorId = data.GetInt("id");
        ISFSArray positionData = data.GetSFSArray("position");
        ISFSArray rotationData = data.GetSFSArray("rotation");
        // The timestamp is read as a float, unlike the long millisecond times in the monster-mode
        // init message.
        TimeStamp = data.GetFloat("timeStamp");

        // The position and rotation arrays each need at least three floats, read as x, y, z.
        Position = new Vector3(positionData.GetFloat(0), positionData.GetFloat(1), positionData.GetFloat(2));
        Vector3 rotationEuler = new Vector3(rotationData.GetFloat(0), rotationData.GetFloat(1), rotationData.GetFloat(2));
        Rotation = Quaternion.Euler(rotationEuler);
    }
}
