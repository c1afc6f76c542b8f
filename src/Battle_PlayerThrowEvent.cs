/*
 * Parses a throw by one player, reading its start position and direction from two arrays that each
 * hold at least three floats.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class Battle_PlayerThrowEvent {
    public int ActorId { get; private set; }
    public Vector3 Position { get; private set; }
    public Vector3 Direction { get; private set; }

    public Battle_PlayerThrowEvent(ISFSObject data) {
        ActorId = data.GetInt("id");
        ISFSArray posData = data.GetSFSArray("position");
        ISFSArray dirData = data.GetSFSArray("direction");
        Position = new Vector3(posData.GetFloat(0), posData.GetFloat(1), posData.GetFloat(2));
        // The direction is stored as sent, with no normalisation.
        Direction = new Vector3(dirData.GetFloat(0), dirData.GetFloat(1), dirData.GetFloat(2));
    }
}
