/*
 * Drives a leaderboard screen with a local tab and a global tab, switching panels and header
 * colors and fetching scores for whichever tab is shown. Each fetch runs in a coroutine that waits
 * an optional delay and then asks LeaderboardController for the top 50 records. The completion
 * handler ignores replies once the component is destroyed or disabled, and retries after half a
 * second on failure. Records pass through GenerateLeaderboardPlayerList, which compares positions
 * with the stored layout for that board to mark rises and drops. The result then fills either the
 * local handler or the global rows, the latter only after the player's own position arrives. The
 * downloaded flags drive the throbber. Board ids must be set before a tab is shown, since an id of
 * zero or less skips the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 649

public class LeaderboardHandler : MonoBehaviour
{
    [Header("Leaderboards headers")]
    public LeaderboardHeaderHandler LocalHeader;
    public LeaderboardHeaderHandler GlobalHeader;
    public Color active;
    public Color deactive;

    [Header("Leaderboards")]
    public GameObject LocalLeaderboardPrefab;
    public GameObject LocalLeaderboardParent;
    public GameObject Global;
    public GameObject GlobalPlayerPanel;
    public LeaderboardPlayerHandler GlobalPlayingPlayer;
    public GameObject Throbber;

    [HideInInspector] public LocalLeaderboardHandler local;
    public ScrollRectExtended GlobalScrollRectExtended;
    public ScrollRectExtended LocalScrollRectExtended;

    [Header("PREFABS")]
    public GameObject PlayerPrefab;

    private bool _isLocal;

    private bool _throbberActive;

    /// <summary>
    /// Initialized means a request has been issued for the board; Downloaded is false only while
    /// that request is pending, and the throbber reads it.
    /// </summary>
    private bool _localLeaderboardInitialized;
    private int _localLeaderboardId;
    private bool _localLeaderboardDownloaded;

    private bool _globalLeaderboardInitialized;
    private int _globalLeaderboardId;
    private bool _globalLeaderboardDownloaded;
    private List<LeaderboardPlayer> _globalScores;

    private bool _disableByTile = false;
    /// <summary>
    /// One flag serves both boards and is set by whichever id setter ran last; when true, scores
    /// are read as whole seconds.
    /// </summary>
    private bool _isNotTime = false;
    private bool _started;

    /// <summary>
    /// One-shot callback handed in by RequestLocalPlayers(delegate) and cleared after its first
    /// use.
    /// </summary>
    private ProcessPlayersDelegate _processPlayersDelegate;

    protected Coroutine requestPlayerGlobalPositionCoroutineHandler;
    protected Coroutine requestTopGlobalScoresCoroutineHandler;
    protected Coroutine requestLocalPlayersCoroutineHandler;

    void Awake()
    {
        var go = Instantiate(LocalLeaderboardPrefab, LocalLeaderboardParent.transform);
        local = go.GetComponent<LocalLeaderboardHandler>();
        LocalScrollRectExtended = go.GetComponent<ScrollRectExtended>();
    }

    void Start()
    {
        // Both boards start as not loading, so the throbber stays hidden until a request really
        // starts.
        _localLeaderboardDownloaded = true;
        _globalLeaderboardDownloaded = true;
        SetLeaderboards(true);
        // OnEnable also runs before the first Start; this flag keeps that first call from loading
        // a tab ahead of Start.
        _started = true;
    }

    void OnEnable()
    {
        // Restarts any request that was interrupted while disabled.
        if (_started)
        {
            SetLeaderboards(_isLocal);
        }
    }

    void Update()
    {
        if (Throbber)
        {
            // The throbber shows while the visible tab's board is still loading, or whenever
            // SetThrobberActive has forced it on.
            if ((_isLocal && !_localLeaderboardDownloaded) ||
                (!_isLocal && !_globalLeaderboardDownloaded) ||
                _throbberActive)
            {
                Throbber.SetActive(true);
            }
            else
            {
                Throbber.SetActive(false);
            }
        }
    }

    public void ChangeHeaderToLocal(bool isLocal)
    {
        // Only a real switch acts, so tapping the tab already shown sends no analytics event and
        // starts no request.
        if (!_isLocal && isLocal)
        {
            SetLeaderboards(isLocal);
            SWRVE.SendEvent("menu.enterLeaderboardsLocal");
            CrashlyticsHelper.Log("Use navigates to local leaderboard view");
        }
        else if (_isLocal && !isLocal)
        {
            SetLeaderboards(isLocal);
            SWRVE.SendEvent("menu.enterLeaderboardsGlobal");
            CrashlyticsHelper.Log("Use navigates to global leaderboard view");
        }
    }

    private void SetLeaderboards(bool isLocal)
    {
        _isLocal = isLocal;

        if (isLocal)
        {
            SetLocal();
        }
        else
        {
            SetGlobal();
        }
    }

    public void SetLocalLeaderboardId(int leaderboardId, bool inIsNotTime)
    {
        _isNotTime = inIsNotTime;
        _localLeaderboardId = leaderboardId;
    }

    public void SetGlobalLeaderboardId(int leaderboardId, bool inIsNotTime)
    {
        _isNotTime = inIsNotTime;
        _globalLeaderboardId = leaderboardId;
    }

    public void SetThrobberActive(bool active)
    {
        _throbberActive = active;
    }

    /// <summary>
    /// Clearing the flag for the visible tab lets SetLocal or SetGlobal start a fresh request,
    /// provided the id is positive and the tile lock is off.
    /// </summary>
    public void ResfreshLeaderboard()
    {
        if (_isLocal)
        {
            _localLeaderboardInitialized = false;
        }
        else
        {
            _globalLeaderboardInitialized = false;
        }
        SetLeaderboards(_isLocal);
    }

    private void SetLocal()
    {
        if (LocalHeader)
        {
            LocalHeader.SetActive(true, active);
        }
        if (GlobalHeader)
        {
            GlobalHeader.SetActive(false, deactive);
        }

        // With the tile lock on, only the headers change; the panels stay as they are and no
        // request starts.
        if (_disableByTile)
        {
            return;
        }

        if (local)
        {
            local.gameObject.SetActive(true);
        }
        if (Global)
        {
            Global.SetActive(false);
        }

        // The flag is raised before the coroutine starts, so repeated tab switches never queue a
        // second request for the same board.
        if (!_localLeaderboardInitialized && _localLeaderboardId > 0)
        {
            _localLeaderboardInitialized = true;
            requestLocalPlayersCoroutineHandler = StartCoroutine(RequestLocalPlayers());
        }
    }

    private void SetGlobal()
    {
        if (LocalHeader)
        {
            LocalHeader.SetActive(false, deactive);
        }
        if (GlobalHeader)
        {
            GlobalHeader.SetActive(true, active);
        }

        if (_disableByTile)
        {
            return;
        }

        if (local)
        {
            local.gameObject.SetActive(false);
        }
        if (Global)
        {
            Global.SetActive(true);
        }

        if (!_globalLeaderboardInitialized && _globalLeaderboardId > 0)
        {
            _globalLeaderboardInitialized = true;
            requestTopGlobalScoresCoroutineHandler = StartCoroutine(RequestTopGlobalScores());
        }
    }

    private void CreateGlobalLeaderboard()
    {
        // Rows are sorted by 1-based rank, ascending, then capped at 50 to match the 50 records
        // requested.
        _globalScores.Sort((a, b) => a.localPosition.CompareTo(b.localPosition));

        int count = (_globalScores.Count > 50) ? 50 : _globalScores.Count;
        // A reload replaces the rows of the previous load.
        foreach (Transform row in GlobalPlayerPanel.transform)
            Destroy(row.gameObject);
        for (int i = 0; i < count; i++)
        {
            CreatePlayer(_globalScores[i], GlobalPlayerPanel.transform);
        }
    }

    void RequestPlayerGlobalPositionCompleted(bool success, PlayerRecord playerRecord)
    {
        // Comparing this with null uses Unity's check for a destroyed object, since the reply can
        // arrive after the handler is gone.
        if (this == null || !this.isActiveAndEnabled)
            return;

        if (!success)
        {
            requestPlayerGlobalPositionCoroutineHandler = StartCoroutine(RequestPlayerGlobalPosition(0.5f));
            return;
        }

        if (playerRecord != null)
        {
            if (_isNotTime)
            {
                playerRecord.isNotTime = _isNotTime;
            }

            LeaderboardPlayer lp = bridgeToPlayer(playerRecord);
            GlobalPlayingPlayer.SetPlayer(lp);
            GlobalPlayingPlayer.gameObject.SetActive(true);
        }

        // The rows are built only after the player's own record is in, so both appear together; a
        // null record leaves the player panel unchanged.
        CreateGlobalLeaderboard();
        _globalLeaderboardDownloaded = true;
    }

    IEnumerator RequestPlayerGlobalPosition(float delay = 0f)
    {
        yield return new WaitForSecondsRealtime(delay);

        LeaderboardController.Instance.getPlayerScore(_globalLeaderboardId, RequestPlayerGlobalPositionCompleted);
        // The handle is cleared after the request is sent, so OnDisable has nothing left to stop
        // for this step.
        requestPlayerGlobalPositionCoroutineHandler = null;
    }

    List<LeaderboardPlayer> GenerateLeaderboardPlayerList(int leaderboardId, List<PlayerRecord> recordList)
    {
        // The stored layout is the one saved by the previous call for the same board id, and it is
        // the baseline for rank changes.
        GameData.LeaderboardLayout lbStored = GameData.Instance.loadLeaderboardLayout(leaderboardId);
        GameData.LeaderboardLayout lbNew = new GameData.LeaderboardLayout();

        List<LeaderboardPlayer> playersList = new List<LeaderboardPlayer>();
        for (int i = 0; i < recordList.Count; i++)
        {
            LeaderboardPlayer currentPlayer = bridgeToPlayer(recordList[i]);
            currentPlayer.status = LeaderboardStatus.None;
            uint accountId = recordList[i].AccountId;

            if (lbStored.playersPositions != null && lbStored.playersPositions.ContainsKey(accountId))
            {
                // Positions grow downward, so a larger number is a drop: stored 3 and now 5 gives
                // Decrease, stored 5 and now 3 gives Increase, and a player new to the layout
                // keeps None.
                if (recordList[i].Position > lbStored.playersPositions[accountId])
                {
                    currentPlayer.status = LeaderboardStatus.Decrease;
                }
                else if (recordList[i].Position < lbStored.playersPositions[accountId])
                {
                    currentPlayer.status = LeaderboardStatus.Increase;
                }
            }

            lbNew.playersPositions.Add(recordList[i].AccountId, recordList[i].Position);
            lbNew.playersStatus.Add(accountId, currentPlayer.status);
            playersList.Add(currentPlayer);
        }

        // True if any player is new to the stored layout or has moved; stays false when nothing
        // was stored.
        Boolean positionsChanged = false;
        if (lbStored.playersPositions != null)
        {
            for (int i = 0; i < recordList.Count; i++)
            {
                if (!lbStored.playersPositions.ContainsKey(recordList[i].AccountId)
                    || (lbStored.playersPositions[recordList[i].AccountId] != recordList[i].Position))
                {
                    positionsChanged = true;
                    break;
                }
            }
        }

        // With unchanged positions, the freshly computed None would wipe the arrows, so the stored
        // statuses are carried over; a player who rose from 5 to 3 keeps Increase on the next
        // identical fetch.
        if (!positionsChanged && lbStored.playersStatus != null)
        {
            for (int i = 0; i < playersList.Count; i++)
            {
                LeaderboardPlayer currentPlayer = playersList[i];
                currentPlayer.status = lbStored.playersStatus[recordList[i].AccountId];
                lbNew.playersStatus[recordList[i].AccountId] = currentPlayer.status;
                playersList[i] = currentPlayer;
            }
        }

        // The saved layout becomes the baseline for the next fetch of this board.
        GameData.Instance.saveLeaderboardLayout(leaderboardId, lbNew);
        return playersList;
    }

    void RequestTopGlobalScoresCompleted(bool success, List<PlayerRecord> recordList)
    {
        if (this == null || !this.isActiveAndEnabled)
            return;

        if (!success)
        {
            requestTopGlobalScoresCoroutineHandler = StartCoroutine(RequestTopGlobalScores(0.5f));
            return;
        }

        // Records are flagged before conversion because bridgeToPlayer reads isNotTime from each
        // record.
        if (_isNotTime)
        {
            for (int i = 0; i < recordList.Count; i++)
            {
                recordList[i].isNotTime = true;
            }
        }

        _globalScores = GenerateLeaderboardPlayerList(_globalLeaderboardId, recordList);

        // Global loading continues with the player's own position, and that reply is what marks
        // the global board downloaded.
        requestPlayerGlobalPositionCoroutineHandler = StartCoroutine(RequestPlayerGlobalPosition());
    }

    private static LeaderboardPlayer bridgeToPlayer(PlayerRecord playerRecord)
    {
        LeaderboardPlayer lp = new LeaderboardPlayer();
        lp.name = playerRecord.Name;
        // Server positions are zero-based, so the displayed rank is one higher.
        lp.localPosition = playerRecord.Position + 1;
        lp.isLocalPlayer = playerRecord.IsPlayer;

        if (playerRecord.isNotTime)
        {
            lp.isNotTime = true;
            lp.time = TimeSpan.FromSeconds(playerRecord.Score);
        }
        else
        {
            // Scores are in hundredths of a second, so 1234 becomes 12340 ms, which is 12.34 s; in
            // not-time mode, 1234 means 1234 seconds.
            lp.time = TimeSpan.FromMilliseconds(playerRecord.Score * 10);
        }

        return lp;
    }

    IEnumerator RequestTopGlobalScores(float delay = 0f)
    {
        // The board is marked as loading before the wait, so the throbber also covers the retry
        // delay.
        _globalLeaderboardDownloaded = false;
        yield return new WaitForSecondsRealtime(delay);

        LeaderboardController.Instance.getScores(_globalLeaderboardId, 0, 50, RequestTopGlobalScoresCompleted);
        requestTopGlobalScoresCoroutineHandler = null;
    }

    void RequestLocalPlayersCompleted(bool success, List<PlayerRecord> recordList)
    {
        if (this == null || !this.isActiveAndEnabled)
            return;

        if (!success)
        {
            requestLocalPlayersCoroutineHandler = StartCoroutine(RequestLocalPlayers(0.5f));
            return;
        }

        if (_isNotTime)
        {
            for (int i = 0; i < recordList.Count; i++)
            {
                recordList[i].isNotTime = true;
            }
        }

        processPlayers(recordList);
    }

    IEnumerator RequestLocalPlayers(float delay = 0f)
    {
        _localLeaderboardDownloaded = false;
        yield return new WaitForSecondsRealtime(delay);

        LeaderboardController.Instance.getScores(_localLeaderboardId, 0, 50, RequestLocalPlayersCompleted);
        requestLocalPlayersCoroutineHandler = null;
    }

    /// <summary>
    /// Unlike tab switching, this overload ignores the initialized flag and always starts a
    /// request, and its result reaches the callback once.
    /// </summary>
    public void RequestLocalPlayers(ProcessPlayersDelegate processPlayersDelegate)
    {
        _processPlayersDelegate = processPlayersDelegate;
        requestLocalPlayersCoroutineHandler = StartCoroutine(RequestLocalPlayers());
    }

    /// <summary>
    /// Runs a given list through the same comparison, save and display path as a downloaded one,
    /// and consumes any pending callback.
    /// </summary>
    public void OverridePlayers(List<PlayerRecord> recordList)
    {
        processPlayers(recordList);
    }

    private void processPlayers(List<PlayerRecord> recordList)
    {
        List<LeaderboardPlayer> playersList = GenerateLeaderboardPlayerList(_localLeaderboardId, recordList);

        if (_processPlayersDelegate != null)
        {
            _processPlayersDelegate(playersList);
            _processPlayersDelegate = null;
        }

        // The local panel is filled after the callback has seen the list.
        local.Init(playersList);
        _localLeaderboardDownloaded = true;
    }

    private void CreatePlayer(LeaderboardPlayer leaderboardPlayer, Transform parent)
    {
        var playerObject = Instantiate(PlayerPrefab, parent, false);
        playerObject.GetComponent<LeaderboardPlayerHandler>().SetPlayer(leaderboardPlayer);
    }

    public void ClearLocalResultsContent()
    {
        // Removes every TrophyGroup under the local board's content panel.
        var groups = local.contentPanel.GetComponentsInChildren<TrophyGroup>();
        foreach (var tg in groups)
            DestroyObject(tg.gameObject);
    }

    public void SetDisableByTile(bool isDisable)
    {
        _disableByTile = isDisable;
    }

    public void AnimatePlayerAdvancement(int startPosition, int endPosition)
    {
        local.AnimatePlayerAdvancement(startPosition, endPosition);
    }

    void OnDisable()
    {
        // Stopping only halts coroutines that are still waiting; a request already sent is ignored
        // by the callback's enabled check.
        if (requestPlayerGlobalPositionCoroutineHandler != null)
        {
            StopCoroutine(requestPlayerGlobalPositionCoroutineHandler);
        }
        if (requestTopGlobalScoresCoroutineHandler != null)
        {
            StopCoroutine(requestTopGlobalScoresCoroutineHandler);
        }
        if (requestLocalPlayersCoroutineHandler != null)
        {
            StopCoroutine(requestLocalPlayersCoroutineHandler);
        }
        // Unfinished boards are marked for a new request when enabled again.
        if (!_globalLeaderboardDownloaded)
        {
            _globalLeaderboardInitialized = false;
            // Set back to true so the throbber is not left on; the cleared initialized flag is
            // what triggers the new request.
            _globalLeaderboardDownloaded = true;
        }
        if (!_localLeaderboardDownloaded)
        {
            _localLeaderboardInitialized = false;
            _localLeaderboardDownloaded = true;
        }
    }

    public delegate void ProcessPlayersDelegate(List<LeaderboardPlayer> recordList);
}
