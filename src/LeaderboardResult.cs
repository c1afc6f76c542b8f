using System;
using System.Collections.Generic;

/// <summary>
/// The top of a leaderboard and the time left until it resets.
/// </summary>
public class LeaderboardResult
{
    public List<LeaderboardEntry> Players { get; set; }
    public TimeSpan TimeLeft { get; set; }
}
