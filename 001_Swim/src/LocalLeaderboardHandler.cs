using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local (tournament room) leaderboard: the players of the room grouped under the reward of
/// their positions.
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

    /// <summary>A reward's group (TrophyGroup) and a player's row (LeaderboardPlayerHandler), set by the scene.</summary>
    public GameObject trophyGroupPrefab;
    public GameObject playerPrefab;

    /// <summary>Moves the rows when the player advances.</summary>
    public LeaderboardAnimation leaderboardAnimation;

    // The rows of the last fill, in board order.
    private List<RectTransform> _rows = new List<RectTransform>();

    private List<TournamentReward> _rewards = new List<TournamentReward>();

    /// <summary>
    /// Sets the tournament the board belongs to (league and event level, zero-based), which sets
    /// the rewards its positions give.
    /// </summary>
    public void SetTournament(int leagueIndex, int eventLevel)
    {
        _rewards = LiveEventsController.getTournamentRewards(leagueIndex, eventLevel);
    }

    /// <summary>
    /// Fills the board with the players, in board order: each reward's group, then the rows of the
    /// players whose (one-based) position is up to the reward's last position; rows past the last
    /// reward stand after the groups. A new fill replaces the rows and groups of the last one.
    /// </summary>
    public void Init(List<LeaderboardPlayer> playersList)
    {
        for (int i = contentPanel.childCount - 1; i >= 0; i--)
        {
            Destroy(contentPanel.GetChild(i).gameObject);
        }
        _rows = new List<RectTransform>();

        int rewardIndex = 0;
        Transform parent = contentPanel;
        TrophyGroup group = null;
        for (int i = 0; i < playersList.Count; i++)
        {
            while (rewardIndex < _rewards.Count && playersList[i].localPosition > _rewards[rewardIndex].lastPosition)
            {
                rewardIndex++;
                group = null;
                parent = contentPanel;
            }
            if (group == null && rewardIndex < _rewards.Count)
            {
                group = Instantiate(trophyGroupPrefab, contentPanel, false).GetComponent<TrophyGroup>();
                group.SetPlayersAndReward(_rewards[rewardIndex], this);
                parent = group.transform;
            }
            GameObject row = Instantiate(playerPrefab, parent, false);
            row.GetComponent<LeaderboardPlayerHandler>().SetPlayer(playersList[i]);
            _rows.Add(row.GetComponent<RectTransform>());
        }
    }

    /// <summary>Moves the local player's row from one (one-based) position to another.</summary>
    public void AnimatePlayerAdvancement(int startPosition, int endPosition)
    {
        List<float> positions = new List<float>();
        for (int i = 0; i < _rows.Count; i++)
        {
            positions.Add(_rows[i].localPosition.y);
        }
        leaderboardAnimation.AnimatePlayerAdvancement(_rows, positions, startPosition, endPosition);
    }
}
