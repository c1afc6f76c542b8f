/// <summary>
/// Held weapon kind. The values index UnitViewBase's weapon array, so they stay contiguous from 0:
/// first the two hands-only states, then the weapons in WeaponViewBase's field order.
/// </summary>
public enum WeaponType
{
    Empty,
    NonCombat,
    RawBar,
    ScoldedBar,
    HomeAxe,
    WarriorAxe,
    MassiveAxe,
    StoneHammer,
    HandSword,
    CrushingSword,
    PainAxe,
    DarkSword,
    GoldSword,
    HugeBob,
    StoneSword,
}
