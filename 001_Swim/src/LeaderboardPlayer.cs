using System;

/// <summary>
/// One row of a leaderboard as the leaderboard screens show it.
/// </summary>
[Serializable]
public class LeaderboardPlayer
{
    public string name;
    /// <summary>One-based position on the board.</summary>
    public int localPosition;
    public LeaderboardStatus status;
    public TimeSpan time;
    /// <summary>True when the score is a count rather than a time.</summary>
    public bool isNotTime;
    public bool isLocalPlayer;
}
