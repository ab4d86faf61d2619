using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent manager of the leaderboards and tournaments kept by the social server. Requests
/// answer through their callbacks (success first). The server's part comes with the leaderboards
/// issue.
/// </summary>
public class LeaderboardController : MonoBehaviour
{
    private static LeaderboardController instance = null;

    public static LeaderboardController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>When true, screens show made-up players instead of asking the server.</summary>
    public static bool UseFakeData;

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>The running tournaments.</summary>
    public void GetTournaments(Action<bool, List<TournamentData>> onCompleted)
    {
        throw new NotImplementedException("leaderboards: comes with its own issue");
    }

    /// <summary>Joins the tournament in the given league; answers the player's board id.</summary>
    public void JoinTournament(int tournamentId, int leagueId, Action<bool, int> onCompleted)
    {
        throw new NotImplementedException("leaderboards: comes with its own issue");
    }

    /// <summary>The id of the player's board in the tournament.</summary>
    public void GetLeaderboardId(int tournamentId, Action<bool, int> onCompleted)
    {
        throw new NotImplementedException("leaderboards: comes with its own issue");
    }

    /// <summary>The player's record on the board.</summary>
    public void getPlayerScore(int leaderboardId, Action<bool, PlayerRecord> onCompleted)
    {
        throw new NotImplementedException("leaderboards: comes with its own issue");
    }

    /// <summary>The records of the board from position start to end.</summary>
    public void getScores(int leaderboardId, int start, int end, Action<bool, List<PlayerRecord>> onCompleted)
    {
        throw new NotImplementedException("leaderboards: comes with its own issue");
    }

    /// <summary>Sends the player's score to the board.</summary>
    public void setScore(int leaderboardId, int score, Action<bool> onCompleted)
    {
        throw new NotImplementedException("leaderboards: comes with its own issue");
    }

    /// <summary>
    /// The rewards of a tournament league at an event level (both zero-based), read from the
    /// live events remote configuration.
    /// </summary>
    public List<TournamentReward> getTournamentRewards(int leagueIndex, int eventLevel)
    {
        return LiveEventsController.getTournamentRewards(leagueIndex, eventLevel);
    }
}
