using System;

/// <summary>
/// A tournament as the social server lists it: the live event that runs in repeating rounds of
/// Duration seconds from StartTime.
/// </summary>
[Serializable]
public class TournamentData
{
    public int TournamentId;
    /// <summary>Unix time (seconds) of the first round's start.</summary>
    public long StartTime;
    /// <summary>Length of one round in seconds.</summary>
    public long Duration;
    public int[] LeagueIds;
    public int Group;
}
