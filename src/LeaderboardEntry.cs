/// <summary>
/// One row of a leaderboard; Position is zero-based.
/// </summary>
public class LeaderboardEntry
{
    public int Position { get; set; }
    public string Name { get; set; }
    public int Score { get; set; }
}
