using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local (tournament room) leaderboard: the players of the room grouped under the reward of
/// their positions. The board's display comes with the leaderboards issue.
/// </summary>
public class LocalLeaderboardHandler : MonoBehaviour
{
    /// <summary>An icon used for reward amounts from startValue up.</summary>
    [Serializable]
    public class rewardCurrencyIcon
    {
        public int startValue;
        public Sprite icon;
    }

    /// <summary>Icons of coin rewards by amount, in ascending startValue order.</summary>
    public List<rewardCurrencyIcon> coin;
    /// <summary>Icons of gem (hard currency) rewards by amount, in ascending startValue order.</summary>
    public List<rewardCurrencyIcon> hc;

    public Sprite coinIcon;
    public Sprite hcIcon;
    public Sprite rpIcon;

    /// <summary>The parent of the board's rows.</summary>
    public Transform contentPanel;

    private List<TournamentReward> _rewards = new List<TournamentReward>();

    /// <summary>
    /// Sets the tournament the board belongs to (league and event level, zero-based), which sets
    /// the rewards its positions give.
    /// </summary>
    public void SetTournament(int leagueIndex, int eventLevel)
    {
        _rewards = LiveEventsController.getTournamentRewards(leagueIndex, eventLevel);
    }

    /// <summary>Fills the board with the players, in board order.</summary>
    public void Init(List<LeaderboardPlayer> playersList)
    {
        throw new NotImplementedException("leaderboards: comes with its own issue");
    }

    /// <summary>Moves the local player's row from one (one-based) position to another.</summary>
    public void AnimatePlayerAdvancement(int startPosition, int endPosition)
    {
        throw new NotImplementedException("leaderboards: comes with its own issue");
    }
}
