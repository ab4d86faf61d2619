/*
 * Shows a short, sorted live-event scoreboard in row objects spawned in advance. Entries come in
 * through setBoardScore, which updates the entry with the same nick or adds a new one, then
 * re-sorts and redraws every row. The board can also fill itself by fetching the tournament's
 * leaderboard id and then its scores; three failures in total stop both requests. In versus mode
 * each visible row follows its HealthHandler every frame, showing a death image in place of the
 * position number and recolouring dead opponents. Outside live-event sessions the whole object is
 * switched off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventTopPlayers : MonoBehaviour
{
    public bool isVersus;
    /// <summary>
    /// Index 0 colours the player's row, 1 the other rows and 2 dead opponents in versus mode.
    /// </summary>
    public Color[] stateColors;
    public LiveEventTopPlayerObject scorePrefab;
    /// <summary>
    /// Number of row objects spawned in Awake; entries beyond this count are kept in the list but
    /// never shown.
    /// </summary>
    public int scoresToSpawn;
    public bool shouldSpawnTittle;
    public GameObject tittleObject;
    public Text tittleObjectText;
    public bool canDownloadLeaderborad = true;

    public LiveEventTopPlayerObject[] boardScoreItems;

    private List<BoardScore> _boardScores;

    private int _localLeaderboardID;

    /// <summary>
    /// Shared by the id and score requests, so three failures across both end all retries.
    /// </summary>
    private int _failedRequestCount;

    private void Awake()
    {
        if(!GameData.Instance.isLiveEventSession())
        {
            gameObject.SetActive(false);
        }
        else
        {
            boardScoreItems = new LiveEventTopPlayerObject[scoresToSpawn];

            for (int i = 0; i < scoresToSpawn; i++)
            {
                this.boardScoreItems[i] = (LiveEventTopPlayerObject)GameObject.Instantiate(scorePrefab, gameObject.transform);
                this.boardScoreItems[i].gameObject.SetActive(false);
                // Each row's label is fixed; the sorted list decides which entry lands in row i.
                this.boardScoreItems[i].positionText.text = (i + 1) + ".";
            }

            if (_boardScores != null) // if setBoardScore(...) was invoked before Awake()
                updateScoreboard();
        }
    }

    private void Start()
    {
        if(canDownloadLeaderborad)
            StartCoroutine(this.getPlayerLeaderboardId(0f));
    }

    /// <summary>
    /// Matches entries by nick: a known nick gets the new score, sort value and player flag. Only
    /// the sort value and the player flag decide the order.
    /// </summary>
    public void setBoardScore(string nick, string score, int sortValue, bool isPlayer = false)
    {
        if (_boardScores == null)
            _boardScores = new List<BoardScore>();

        int boardScoreIndex = -1;
        for(int i = 0;i < _boardScores.Count && boardScoreIndex == -1;i++)
        {
            if (_boardScores[i].nick == nick)
                boardScoreIndex = i;
        }
        if (boardScoreIndex == -1)
            _boardScores.Add(new BoardScore(nick, score, sortValue, isPlayer));
        else
        {
            _boardScores[boardScoreIndex].score = score;
            _boardScores[boardScoreIndex].sortValue = sortValue;
            _boardScores[boardScoreIndex].isPlayer = isPlayer;
        }

        updateScoreboard();
    }

    /// <summary>
    /// Versus overload: healthHandler and teamID are stored only when the nick is new, and later
    /// updates keep the original ones.
    /// </summary>
    public void setBoardScore(string nick, string score, int sortValue, HealthHandler healthHandler, int teamID, bool isPlayer = false)
    {
        if (_boardScores == null)
            _boardScores = new List<BoardScore>();

        int boardScoreIndex = -1;
        for(int i = 0;i < _boardScores.Count && boardScoreIndex == -1;i++)
        {
            if (_boardScores[i].nick == nick)
                boardScoreIndex = i;
        }
        if (boardScoreIndex == -1)
            _boardScores.Add(new BoardScore(nick, score, sortValue, healthHandler, teamID, isPlayer));
        else
        {
            _boardScores[boardScoreIndex].score = score;
            _boardScores[boardScoreIndex].sortValue = sortValue;
            _boardScores[boardScoreIndex].isPlayer = isPlayer;
        }

        updateScoreboard();
    }

    private Color getColor(int index)
    {
        //Check If this is a versus mode and the player death state.
        //If its a player dependent of the state it will have a color (green->alive, red->dead) else will have the index-th color in the stateColors array
        if (isVersus && _boardScores[index].isDead && !_boardScores[index].isPlayer)
            return stateColors[2];
        else
            return (_boardScores[index].isPlayer ? stateColors[0] : stateColors[1]);
    }

    private void updateScoreboard()
    {
        // Highest sortValue comes first, and on a tie the player's row goes ahead. For example,
        // values 5, 7 and 5 (player) end up as 7, 5 (player), 5.
        this._boardScores.Sort(delegate(BoardScore x, BoardScore y) {
            if (x.sortValue == y.sortValue)
            {
                if (x == y) return 0;
                if (x.isPlayer) return -1;
                if (y.isPlayer) return 1;
                return 0;
            }
            if (x.sortValue > y.sortValue) return -1;
            else return 1;
        });

        // Rows past the entry count are hidden. In versus mode rows are coloured through the
        // death-state check, which reads healthHandler, so versus entries need the second
        // setBoardScore overload.
        for (int i = 0; i < this.boardScoreItems.Length; i++)
        {
            if (i < _boardScores.Count)
            {
                if (isVersus)
                {
                    CheckDeathState(i);
                }
                else
                {
                    //Specific SCore board Color set.
                    SetColors(i);
                }
                this.boardScoreItems[i].nick.text = _boardScores[i].nick;
                this.boardScoreItems[i].score.text = _boardScores[i].score;
            }
            this.boardScoreItems[i].gameObject.SetActive(i < _boardScores.Count);
        }
    }

    //Sets color of specific score item
    private void SetColors(int i)
    {
        boardScoreItems[i].nick.color = getColor(i);
        boardScoreItems[i].positionText.color = boardScoreItems[i].nick.color;
    }

    private IEnumerator getPlayerLeaderboardId(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        LeaderboardController.Instance.GetLeaderboardId(GameData.Instance.getSessionLiveEvent().tournamentId, getPlayerLeaderboardIdCompleted);
    }

    private void getPlayerLeaderboardIdCompleted(bool success, int leaderboardId)
    {
        if (this == null) { return; } // this object was destroyed

        if (!success)
        {
            _failedRequestCount++;
            if (_failedRequestCount < 3) // protection against neverending spam
                StartCoroutine(getPlayerLeaderboardId(1f));
            return;
        }

        _localLeaderboardID = leaderboardId;
        // Scores are only requested for ids above zero.
        if (_localLeaderboardID > 0)
            StartCoroutine(requestPlayerScores(0));
    }

    private IEnumerator requestPlayerScores(float display)
    {
        yield return new WaitForSecondsRealtime(display);
        LeaderboardController.Instance.getScores(_localLeaderboardID, 0, 3, requestPlayerScoresCompleted);
    }

    private void requestPlayerScoresCompleted(bool success, List<PlayerRecord> recordList)
    {
        if (this == null) { return; } // this object was destroyed

        if (!success)
        {
            _failedRequestCount++;
            if (_failedRequestCount < 3) // protection against neverending spam
                StartCoroutine(requestPlayerScores(1f));
            return;
        }
        for (int i = 0; i < recordList.Count; i++)
        {
            // Score is in hundredths of a second, so 12345 becomes 123450 ms and is shown as
            // "02:03.45".
            TimeSpan t = new TimeSpan(0, 0, 0, 0, recordList[i].Score * 10);
            string timerTime = string.Format("{0:00}:{1:00}.{2:00}", t.Minutes, t.Seconds, t.Milliseconds / 10);
            // sortValue counts down from the record count, e.g. 3, 2, 1 for three records, so the
            // sort keeps the order the server returned.
            setBoardScore(recordList[i].Name, timerTime, (recordList.Count - i), recordList[i].IsPlayer);
        }
    }

    //Local Funtion for Correct Player marking
    private class BoardScore
    {
        /// <summary>
        /// Identity key: setBoardScore matches entries by this value.
        /// </summary>
        public string nick;
        public string score;
        public int sortValue;
        public bool isPlayer;
        public HealthHandler healthHandler;
        public int teamID;
        /// <summary>
        /// Copy of the health state, refreshed by CheckDeathState.
        /// </summary>
        public bool isDead = false;

        public BoardScore(string nick, string score, int sortValue, bool isPlayer)
        {
            this.nick = nick;
            this.score = score;
            this.sortValue = sortValue;
            this.isPlayer = isPlayer;
        }
        public BoardScore(string nick, string score, int sortValue, HealthHandler healthHandler,int teamID, bool isPlayer)
        {
            this.nick = nick;
            this.score = score;
            this.sortValue = sortValue;
            this.isPlayer = isPlayer;
            this.healthHandler = healthHandler;
            this.teamID = teamID;
        }
    }

    private void Update()
    {
        // Runs every frame in versus mode, so a death or revival shows without waiting for a new
        // score.
        if (isVersus && _boardScores != null)
        {
            //Live update
            for (int i = 0; i < _boardScores.Count && i < boardScoreItems.Length; i++)
            {
                CheckDeathState(i);
            }
        }
    }

    //Set Funtion for deth state Checking
    private void CheckDeathState(int scoreIndex)
    {
        //If Dead
        if (_boardScores[scoreIndex].healthHandler.isDead())
        {
            if (!_boardScores[scoreIndex].isDead)
                _boardScores[scoreIndex].isDead = true;
        }
        else
        {
            if (_boardScores[scoreIndex].isDead)
                _boardScores[scoreIndex].isDead = false;
        }

        //Finally Death State Set
        SetDeatState(scoreIndex);
    }

    private void SetDeatState(int index)
    {
        // A dead row shows the death image in place of its position number.
        boardScoreItems[index].positionText.gameObject.SetActive(!_boardScores[index].isDead);
        boardScoreItems[index].deathImage.SetActive(_boardScores[index].isDead);
        SetColors(index);
    }

    /// <summary>
    /// Returns the 1-based rank of the player's entry in the current sorted order, or -1 when no
    /// entry is marked as the player.
    /// </summary>
    public int getPlayerPosition()
    {
        for(int i=0;i<_boardScores.Count;i++)
        {
            if (_boardScores[i].isPlayer)
                return i + 1;
        }

        return -1;
    }
}
