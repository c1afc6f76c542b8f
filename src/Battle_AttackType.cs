/// <summary>
/// Kind of an attack; it travels by name in the effect's custom data.
/// </summary>
public enum Battle_AttackType
{
    Air,
    Meat,
    Throw,
}
