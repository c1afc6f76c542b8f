using RSG;

/// <summary>
/// The weekly leaderboard of the game's title: statistics per user, keyed by the game's user id.
/// </summary>
public interface ILeaderboardService
{
    IPromise ConnectWithUniqueId(string id);

    IPromise SetUserName(string name);

    void IncrementUserStatistic(string statistic, int amount);

    /// <summary>The best maxCount players, highest value first, and the time left until the reset.</summary>
    IPromise<LeaderboardResult> GetLeaderboard(string statistic, int maxCount);

    IPromise<LeaderboardEntry> GetSelfLeaderboard(string statistic);
}
