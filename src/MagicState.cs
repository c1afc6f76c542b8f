/// <summary>
/// How a spell stands for the player in the magic school.
/// </summary>
public enum MagicState
{
    Available,
    Consumed,
    Unavailable,
    NoMagic,
    Accessible,
}
