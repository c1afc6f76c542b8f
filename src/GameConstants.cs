/// <summary>
/// Server connection settings and game tuning values.
/// </summary>
public static class GameConstants
{
    public const string PROD_HOST = "localhost";
    public const int PROD_PORT = 9933;

    public const string Connection_GameZoneName = "GameZone";
    public const string Connection_RegistrationZoneName = "RegistrationZone";
    public const string Connection_RoomGroupId = "battles";
    public const string Connection_ExtensionId = "GameExtension";
    public const string Connection_ExtensionClass = "GameExtension.Main";
    public const int Connection_RoomMemberCount = 4;

    public const string TitleId = "brawler";
    public const string LeaderboardStatistic = "kills";

    /// <summary>
    /// Name of the layer that camera, effect and magic-aim raycasts hit (the ground).
    /// </summary>
    public const string EnvironmentLayer = "Environment";

    public const int MatchMakingRetryCount = 3;
    /// <summary>
    /// Seconds between matchmaking retries.
    /// </summary>
    public const float MatchMakingRetryTime = 2f;

    /// <summary>
    /// Battle kills above which the rate-us or the dev-us window is offered.
    /// </summary>
    public const int RateGameKillsThreshold = 3;
    public const int DevGameKillsThreshold = 1;

    public const string RateUsUrl = "https://example.com/rate";
    public const string DevUsUrl = "https://example.com/developer";
}
