/// <summary>
/// How a player's leaderboard position moved since the stored layout.
/// </summary>
public enum LeaderboardStatus
{
    None,
    Increase,
    Decrease,
}
