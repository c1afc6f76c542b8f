/*
 * Rebuilds a world position from the "position" array, which must hold at least three floats in x,
 * y, z order, the layout the commands use for vectors.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class Battle_MonsterKeyLoseEvent {
    public const string CMD = "monsterKeyLose";

    public const string DataPosition = "position";

    public Vector3 Position { get; private set; }

    public Battle_MonsterKeyLoseEvent(ISFSObject data) {
        ISFSArray position = data.GetSFSArray(DataPosition);
        Position = new Vector3(position.GetFloat(0), position.GetFloat(1), position.GetFloat(2));
    }
}
