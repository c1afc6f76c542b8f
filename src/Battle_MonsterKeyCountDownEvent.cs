/*
 * Reads a countdown event from server data: the actor id under the literal "id" key and a float
 * delay.
 */
using Sfs2X.Entities.Data;

public class Battle_MonsterKeyCountDownEvent {
    public const string CMD = "monsterKeyCountDown";

    public const string DataDelay = "delay";

    public int ActorId { get; private set; }
    public float Delay { get; private set; }

    public Battle_MonsterKeyCountDownEvent(ISFSObject data) {
        ActorId = data.GetInt("id");
        Delay = data.GetFloat(DataDelay);
    }
}
