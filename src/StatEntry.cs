/*
 * An immutable player score row. Equality is by Id only, so List Remove and Contains match a row
 * for the same player even when the counts differ. Ordering puts more kills first, then fewer
 * deaths, then the higher Id.
 */
using System;

public class StatEntry : IEquatable<StatEntry>, IComparable<StatEntry>
{
    public StatEntry(int id, string modelId, string nick, int kills, int deaths)
    {
        Id = id;
        ModelId = modelId;
        Nick = nick;
        Kills = kills;
        Deaths = deaths;
    }

    public int Id
    {
        get;
        private set;
    }

    public string ModelId
    {
        get;
        private set;
    }

    public string Nick
    {
        get;
        private set;
    }

    public int Kills
    {
        get;
        private set;
    }

    public int Deaths
    {
        get;
        private set;
    }

    public bool Equals(StatEntry other)
    {
        return Id == other.Id;
    }

    public int CompareTo(StatEntry other)
    {
        // The arguments are swapped so that higher kills sort first; this with 5 kills against
        // other with 3 gives 3.CompareTo(5), which is -1.
        int killsComparison = other.Kills.CompareTo(Kills);
        if (killsComparison != 0)
        {
            return killsComparison;
        }

        int deathsComparison = Deaths.CompareTo(other.Deaths);
        if (deathsComparison != 0)
        {
            return deathsComparison;
        }

        // Also swapped, so on equal kills and deaths the larger Id comes first, which gives
        // distinct ids a fixed order.
        return other.Id.CompareTo(Id);
    }
}
