/// <summary>
/// Creature and magic kinds that ItemInfo entries use, numbered from zero.
/// </summary>
public enum CreatureType
{
	Human = 0,
	Dwarf = 1,
	Ork = 2,
	Skeleton = 3,
	Man = 4,
	Woman = 5,
}

public enum MagicType
{
	Fire = 0,
	Water = 1,
	Wind = 2,
	Earth = 3,
}
