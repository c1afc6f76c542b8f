/// <summary>
/// Kind of a played effect. It is sent as its number, so the order must match the server's.
/// </summary>
public enum Battle_EffectType
{
    Attack,
    Emotion,
    Jump,
    Magic,
}
