/*
 * Shows the leading players of the local horde leaderboard during play. On enable it collects each
 * row's name and points fields and hides the rows. In a horde session it then looks up the
 * tournament leaderboard id, requests scores and fills the rows. Both requests retry after a
 * real-time delay while they fail. The shown rows are hidden while the pause screen reports a
 * pause and shown again on resume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class HordeTopPlayers : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    GameObject[] topPlayersObjects;

    /// <summary>
    /// Number of rows filled by the last DisplayTopPlayers call; pause and resume toggle only these
    /// rows.
    /// </summary>
    int nrOfPositions;
    List<Text> topPlayersPoints = new List<Text>();
    List<Text> topPlayersNames = new List<Text>();
    /// <summary>
    /// Longest string shown for a name or a time.
    /// </summary>
    const int MAX_LENGTH = 8;
    int localLeaderboardID;

    void OnEnable()
    {
        for (int i = 0; i < topPlayersObjects.Length; ++i)
        {
            topPlayersNames.Add(topPlayersObjects[i].GetComponent<HordeTopPlayerObject>().Name);
            topPlayersPoints.Add(topPlayersObjects[i].GetComponent<HordeTopPlayerObject>().Points);
            topPlayersObjects[i].SetActive(false);
        }

        if (GameData.Instance.isHordeSession())
        {
            StartCoroutine(GetPlayerLeaderboardId());
            LevelController.Instance.pauseScreen.gamePaused += HideTopPlayers;
            LevelController.Instance.pauseScreen.gameResumed += ShowTopPlayers;
        }
    }

    void OnDisable()
    {
        // Unsubscribing is skipped when LevelController.Instance is null or destroyed.
        if (LevelController.Instance)
        {
            LevelController.Instance.pauseScreen.gamePaused -= HideTopPlayers;
            LevelController.Instance.pauseScreen.gameResumed -= ShowTopPlayers;
        }
    }

    IEnumerator GetPlayerLeaderboardId(float delay = 0)
    {
        yield return new WaitForSecondsRealtime(delay);
        LeaderboardController.Instance.GetLeaderboardId(GameData.Instance.getSessionLiveEvent().tournamentId, GetPlayerLeaderboardIdCompleted);
    }

    void GetPlayerLeaderboardIdCompleted(bool success, int leaderboardId)
    {
        if (!success)
        {
            StartCoroutine(GetPlayerLeaderboardId(1f));
            return;
        }
        localLeaderboardID = leaderboardId;
        StartCoroutine(RequestPlayerScores());
    }

    void DisplayTopPlayers(bool success, List<PlayerRecord> recordList)
    {
        if (!success)
        {
            StartCoroutine(RequestPlayerScores(.5f));
            return;
        }

        // With fake data exactly 3 rows are filled; otherwise one row per returned record, which
        // must not exceed the number of row objects.
        if (LeaderboardController.UseFakeData)
        {
            nrOfPositions = 3;
        }
        else
        {
            nrOfPositions = recordList.Count;
        }

        for (int i = 0; i < nrOfPositions; ++i)
        {
            // Scores are in hundredths of a second, so multiplying by 10 gives milliseconds: 8345
            // becomes 83.45 s.
            TimeSpan time = TimeSpan.FromMilliseconds(recordList[i].Score * 10);

            topPlayersObjects[i].SetActive(true);
            // The player's own row is tinted white.
            if (recordList[i].IsPlayer)
            {
                topPlayersPoints[i].color = Color.white;
                topPlayersNames[i].color = Color.white;
            }

            // The format always gives nine characters, such as "01:23.450", so cutting to eight
            // keeps two decimal digits: "01:23.45".
            string points = String.Format("{0:00}:{1:00}.{2:000}", time.Minutes, time.Seconds, time.Milliseconds);
            if (points.Length > MAX_LENGTH)
            {
                points = points.Substring(0, MAX_LENGTH);
            }
           
            string name = recordList[i].Name;
            if (name.Length > MAX_LENGTH)
            {
                name = name.Substring(0, MAX_LENGTH);
            }

            topPlayersPoints[i].text = points;
            topPlayersNames[i].text = name;
        }
    }

    IEnumerator RequestPlayerScores(float display = 0)
    {
        yield return new WaitForSecondsRealtime(display);
        // DisplayTopPlayers receives the result and retries through this coroutine after 0.5 s on
        // failure.
        LeaderboardController.Instance.getScores(localLeaderboardID, 0, 3, DisplayTopPlayers);
    }

    void HideTopPlayers()
    {
        for (int i = 0; i < nrOfPositions; ++i)
        {
            topPlayersObjects[i].SetActive(false);
        }
    }

    void ShowTopPlayers()
    {
        for (int i = 0; i < nrOfPositions; ++i)
        {
            topPlayersObjects[i].SetActive(true);
        }
    }
}
