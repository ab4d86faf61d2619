/*
 * Runs a timed versus kill match between the local player and ghost opponents. Start places map
 * items and spawn points, builds the kill scoreboard and starts a five-second countdown, which
 * Update runs until StartMatch enables the players and the match clock. During the match, Update
 * ends play when the clock runs out and handles the local player's death and respawn. Ghost deaths
 * reach scoreGhostKill and respawnGhost through callbacks that initGhost registers. Kills update
 * the shared _scores dictionary, the scoreboard and a per-type reward tally that FillEndRewards
 * copies to the results screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VersusModeController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set in Awake or found lazily by Instance.
    /// </summary>
    private static VersusModeController _instance;
    private LiveEventLevelConfig _mapConfig;
    private LiveEvent _liveEvent;
    private PlayerHealthHandler _playerHealthHandler;
    /// <summary>
    /// Blocks Update from scoring the same death twice while the respawn coroutine waits.
    /// </summary>
    private bool _playerRespawning;
    private int _playerDeathCount;
    /// <summary>
    /// Parallel to _reservedSpawnsExpireTime: entry k is an index into _mapConfig.spawnPositions
    /// that stays reserved until the time in entry k of that list.
    /// </summary>
    private List<int> _reservedSpawnsIndex;
    private List<float> _reservedSpawnsExpireTime;
    private LiveEventTopPlayers _scoreboard;
    /// <summary>
    /// Kill counts keyed by display name; PlayerSpawn adds one entry per spawned player or ghost.
    /// </summary>
    private Dictionary<string, int> _scores;
    private VersusTimer _timer;
    private bool _matchEnded;
    private LiveEventsInGameHelper _liveEventsInGameHelper;
    private VersusLiveEventLevelConfig _levelConfig;
    
    public float matchTimeLimit = 180;
    public float respawnTime = 3;
    private const int TIMER_UPDATE_RATE = 100; //100 Hz
    private float _timerUpdateTime = 0;
    /// <summary>
    /// Pre-match countdown held as an encoded count of 1/100-second ticks; read it only through
    /// decodeTimer.
    /// </summary>
    private long _timerFrameCount = 0;
    private FullScreenCountDownHandler countDownHandler;
    private GameObject ingameActionPanel;
    private bool matchStarted = false;
    /// <summary>
    /// Last whole second the countdown reacted to, so each second fires its animation and sound
    /// only once.
    /// </summary>
    private int lastCountDownSecond = 0;
    
    /// <summary>
    /// One entry per reward type won by the local player; rewardsWonDict maps each type to its
    /// position here so repeat wins add to the same entry.
    /// </summary>
    private List<RewardProgressBar.RewardItem> rewardsWon = new List<RewardProgressBar.RewardItem>();
    Dictionary<RewardType, int> rewardsWonDict = new Dictionary<RewardType, int>();


    #region getters setters
    public static VersusModeController Instance
    {
        get
        {
            // Lazy lookup covers callers that run before this component's Awake.
            if (_instance == null)
            {
                _instance = FindObjectOfType<VersusModeController>();
            }

            return _instance;
        }
    }
    
    #endregion


    #region unity methods

    private void Awake()
    {
        // A second controller destroys only its own component and returns before registering
        // callbacks, so spawn events are handled once.
        if (!_instance)
        {
            _instance = this;
        }
        else
        {
            Destroy(this);
            return;
        }
        // Every ghost spawned from now on gets the death callbacks from initGhost; PlayerSpawn
        // also needs _scores and _scoreboard, which initScores creates in Start.
        GhostController.Instance.addOnSpawnCallback(initGhost);
        LevelController.Instance.PlayerSpawnCallback += PlayerSpawn;

    }

    private void Start()
    {
        // Seeds from the tick count so the power-up shuffle and spawn choices vary from run to
        // run.
        UnityEngine.Random.InitState(Environment.TickCount);
        
        MissionController.Instance.ObjectivesTracker.SetActive(false);
        _liveEvent = GameData.Instance.getSessionLiveEvent();
        // The map layout (items and spawn positions) is loaded from the Resources path named by
        // the session's live event.
        _mapConfig = Resources.Load<LiveEventLevelConfig>(_liveEvent.mapConfig);
        
        // Both reservation lists must exist before any respawn calls getSafestSpawnPosition.
        _reservedSpawnsIndex = new List<int>();
        _reservedSpawnsExpireTime = new List<float>();
        spawnItems();
        spawnPlayers();
        GameObject liveEventsHelperGo = GameObject.FindGameObjectWithTag("LiveEventsHelper");
        _liveEventsInGameHelper = liveEventsHelperGo.GetComponent<LiveEventsInGameHelper>();

        _levelConfig = (VersusLiveEventLevelConfig) GameData.Instance.getEventLevelConfig();
        _timer = FindObjectOfType<VersusTimer>();
        _timer.gameObject.SetActive(false);
        // Needs _liveEventsInGameHelper, so it must come after the helper lookup above.
        getCoutdownHandler();
        initScores();
        
        
        // Starts the five-second pre-match countdown; at 100 ticks per second this stores 500
        // ticks.
        SetTime(5);

        IngameActionPanel iap = FindObjectOfType<IngameActionPanel>();
        ingameActionPanel = iap.gameObject;
        // The action panel stays hidden until StartMatch shows it.
        ingameActionPanel.SetActive(false);
        
    }
    
    
    private void Update()
    {
        if (_matchEnded)
        {
            return;
        }

        
        // Before the match starts, only the countdown runs; at zero UpdateCounter calls StartMatch
        // and the code below takes over next frame.
        if (!matchStarted)
        {
            UpdateTimer();
            UpdateCounter();
            return;
        }
        
        if (_timer.getTimeLeft() <= 0)
        {
            endMatch();
        }

        // StartCoroutine runs respawnPlayer up to its first yield at once, so _playerRespawning is
        // already true on the next frame and the death is scored once.
        if (_playerHealthHandler.isDead() && !_playerRespawning)
        {
            scoreKill(_playerHealthHandler.gameObject, _playerHealthHandler.getLastAttacker());
            StartCoroutine(respawnPlayer());
        }

        // Walks backwards so RemoveAt does not shift entries not yet checked, and removes from
        // both lists at the same position to keep them parallel.
        for (int i = _reservedSpawnsExpireTime.Count-1; i >= 0; i--)
        {
            if (Time.time >= _reservedSpawnsExpireTime[i])
            {
                _reservedSpawnsExpireTime.RemoveAt(i);
                _reservedSpawnsIndex.RemoveAt(i);
            }
        }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Freezes play by deactivating the local player and every spawned ghost, then shows the
    /// results screen.
    /// </summary>
    public void endMatch()
    {
        _matchEnded = true;
        LevelController.Instance.player.SetActive(false);

        List<GameObject> ghosts = GhostController.Instance.getSpawnedGhosts();
        for (int i = 0; i < ghosts.Count; i++)
        {
            ghosts[i].SetActive(false);
        }

        // The player wins unless some score is strictly higher; its own entry and ties don't count
        // against it. With scores {player:3, A:3, B:1} the result is a win.
        bool win = true;

        int playerScore = GetPlayerScore();
        
        foreach (var score in _scores)
        {
            if (playerScore < score.Value)
            {
                win = false;
                break;
            }
        }

        if (!win)
        {
            LevelController.Instance.liveEventResultsScreen.DisableVictoryPanel();
        }
        
        LevelController.Instance.liveEventResultsScreen.showResults(true);
        AudioManager.Instance.playSound(SoundIds.SOUND_VICTORY_PANEL);
    }
    
    /// <summary>
    /// List slot 0 is hidden and slot 1 becomes the kill scoreboard with a localized title.
    /// </summary>
    private void initScores() {
        _liveEventsInGameHelper.topPlayersList[0].gameObject.SetActive(false);
        _liveEventsInGameHelper.topPlayersList[1].gameObject.SetActive(true);
        _liveEventsInGameHelper.topPlayersList[1].tittleObject.SetActive(true);
        _liveEventsInGameHelper.topPlayersList[1].tittleObjectText.text = Localizer.text("KILLS");
        _liveEventsInGameHelper.topPlayersList[1].isVersus = true;
        _scoreboard = _liveEventsInGameHelper.topPlayersList[1];
        _scores = new Dictionary<string, int>();
    }

    public int GetPlayerScore()
    {
        // Throws KeyNotFoundException if the player's name was never registered by PlayerSpawn.
        return _scores[GameData.Instance.getPlayerName()];
    }


    /// <summary>
    /// Registers each spawned player or ghost on the scoreboard with zero kills. Ghosts are keyed
    /// by ghostName and the local player by its label text. Dictionary.Add throws if two players
    /// share a name.
    /// </summary>
    public void PlayerSpawn(PlayerController inPlayerController) {
        var healthHandler = inPlayerController.GetComponent<HealthHandler>();
        var ghostHandler = inPlayerController.GetComponent<GhostHandler>();
        var name = inPlayerController.playerNameText.text;
        var isPlayer = true;
        if (ghostHandler != null) {
            name = ghostHandler.ghostName;
            isPlayer = false;
        }
        _scores.Add(name, 0);
        _scoreboard.setBoardScore(name, "0", 0, healthHandler, inPlayerController.teamID, isPlayer);

        // Spawns before the countdown ends stay frozen until StartMatch enables them.
        if (!matchStarted) {
            inPlayerController.enabled = false;
            inPlayerController.disablePlayer();
        }

        if (ghostHandler) {
            // teamID % 2 picks one of two team panels, so teams 0 and 2 share panel 0.
            _liveEventsInGameHelper.VersusTeamPanel[ghostHandler.teamID % 2].AddPlayer(inPlayerController.GetComponent<HealthHandler>());
        } else {
            _liveEventsInGameHelper.VersusTeamPanel[inPlayerController.teamID % 2].AddPlayer(inPlayerController.GetComponent<HealthHandler>());
        }
    }

    #endregion
    
    
    #region private methods

    private void initTimer()
    {
        _timer.gameObject.SetActive(true);
        // Runs only from StartMatch, so the match clock (matchTimeLimit, 180 s by default) starts
        // after the countdown.
        _timer.setTimer(matchTimeLimit);
    }

    private void initPlayer(Vector3 spawnPosition)
    {
        GameObject player = LevelController.Instance.player;
        var playerController = player.GetComponent<PlayerController>();
        playerController.setShowingEndResults(false);
        playerController.setPlayerName(GameData.Instance.getPlayerName());
        // Hides the local player's own name label but keeps its text, which scoreKill reads as the
        // scoreboard key.
        playerController.playerNameText.gameObject.SetActive(false);
        _playerHealthHandler = player.GetComponent<PlayerHealthHandler>();
        _playerHealthHandler.type = HealthType.TYPE_HOSTILE;
        _playerRespawning = false;
        _playerDeathCount = 0;
        player.transform.position = spawnPosition;
        // The beacon marks the spawn 20 units above the ground.
        LevelController.Instance.playerBeacon.transform.position = spawnPosition + Vector3.up * 20;
    }
    
    private void initGhost(GameObject ghost)
    {
        // Registration order means a ghost's kill is scored before its respawn is scheduled.
        ghost.GetComponent<GhostHandler>().addOnDeathCallback(scoreGhostKill);
        ghost.GetComponent<GhostHandler>().addOnDeathCallback(respawnGhost);
    }

    private void spawnItems()
    {
        List<RespawnableItem> powerUpItems = new List<RespawnableItem>();

        for (int i = 0; i < _mapConfig.items.Count; i++)
        {
            GameObject item = Instantiate(Resources.Load(_mapConfig.items[i].prefabPath), transform) as GameObject;
            // Map config stores 2D positions whose y becomes world z, placed at height 0.
            item.transform.position = new Vector3(_mapConfig.items[i].position.x, 0, _mapConfig.items[i].position.y);
            RespawnableItem respawnableItem = item.GetComponent<RespawnableItem>();
            if (respawnableItem && respawnableItem.isPowerUpItem)
            {
                powerUpItems.Add(respawnableItem);
            }
        }

        // Shuffles power-up positions with 100 random swaps, when the map has power-up items.
        for (int i = 0; powerUpItems.Count > 0 && i < TIMER_UPDATE_RATE; i++)
        {
            int id1 = UnityEngine.Random.Range(0, powerUpItems.Count);
            int id2 = UnityEngine.Random.Range(0, powerUpItems.Count);
            Vector3 inBetween = powerUpItems[id1].transform.position;
            powerUpItems[id1].transform.position = powerUpItems[id2].transform.position;
            powerUpItems[id2].transform.position = inBetween;
        }

    }

    /// <summary>
    /// Gives the local player the first random spawn and each ghost from session data a distinct
    /// one, drawing without replacement from a copy of the map's spawn list. The map needs at least
    /// 1 + ghost count spawn positions, or the draw indexes an empty list.
    /// </summary>
    private void spawnPlayers()
    {
        List<UnityEngine.Vector2> availableSpawnPositions = new List<UnityEngine.Vector2>(_mapConfig.spawnPositions);        
        List<SessionPlayerGhostData> ghostsData = GameData.Instance.getSessionsGhostData();

        for (int i = 0; i < 1 + ghostsData.Count; i++)
        {
            // For i == 0 the draw goes to the local player, and later draws go to ghostsData[i-1].
            int index = UnityEngine.Random.Range(0, availableSpawnPositions.Count);
            UnityEngine.Vector3 spawnPosition = new UnityEngine.Vector3(availableSpawnPositions[index].x, 0, availableSpawnPositions[index].y);
            availableSpawnPositions.RemoveAt(index);

            if (i == 0)
            {
                initPlayer(spawnPosition);
                continue;
            }
            GameObject ghostBeacon = Instantiate(LevelController.Instance.ghostBeaconPrefab);
            ghostBeacon.transform.position = spawnPosition + Vector3.up * 20;
            ghostBeacon.GetComponent<GhostBeacon>().setGhostInfo(ghostsData[i-1]);
        }

        // Every spawn position left over still gets a beacon, one with no ghost info set.
        for (int i = 0; i < availableSpawnPositions.Count; i++)
        {
            GameObject ghostBeacon = Instantiate(LevelController.Instance.ghostBeaconPrefab);
            ghostBeacon.transform.position = new Vector3(availableSpawnPositions[i].x, 20, availableSpawnPositions[i].y);
        }
    }

    /// <summary>
    /// Picks a free spawn point far from every active, living object that has a health handler,
    /// then reserves it for two seconds. For each spawn it finds the squared distance to the
    /// nearest such object and takes the largest of those minima, capped at 400 (20 units). Any
    /// spawn at least that far qualifies. With nearest distances 5 and 30 (squares 25 and 900) the
    /// threshold becomes 400 and only the second spawn qualifies. With no living objects every
    /// unreserved spawn qualifies.
    /// </summary>
    private Vector3 getSafestSpawnPosition()
    {
        List<float> sqrMagnitudes = new List<float>();
        UnityEngine.Vector2 pos2d = new Vector2(0, 0);
        List<ObjectInfo> levelObjects = LevelInfo.Instance.getObjects();
        float sqrMagnitude = 0;
        float minSqrMagnitude = 0;
        float maxMinSqrMagnitude = 0;

        for (int i = 0; i < _mapConfig.spawnPositions.Count; ++i)
        {
            if (_reservedSpawnsIndex.Contains(i))
            {
                // A reserved spawn keeps its slot, so sqrMagnitudes stays parallel to
                // spawnPositions, and is never acceptable.
                sqrMagnitudes.Add(-1);
                continue;
            }

            // Stays at float.MaxValue when no object qualifies, which the cap at 400 then brings
            // into range.
            minSqrMagnitude = float.MaxValue;
            for (int j = 0; j < levelObjects.Count; ++j)
            {
                if (!levelObjects[j].obj.activeSelf)
                    continue;
                if (!levelObjects[j].healthHandler)
                    continue;
                if (levelObjects[j].healthHandler.isDead())
                    continue;

                pos2d = new UnityEngine.Vector2(levelObjects[j].obj.transform.position.x, levelObjects[j].obj.transform.position.z);
                sqrMagnitude = (pos2d - _mapConfig.spawnPositions[i]).sqrMagnitude;
                if (sqrMagnitude < minSqrMagnitude)
                    minSqrMagnitude = sqrMagnitude;
            }

            sqrMagnitudes.Add(minSqrMagnitude);
            if (minSqrMagnitude >= maxMinSqrMagnitude)
            {
                maxMinSqrMagnitude = minSqrMagnitude;
            }
        }

        // The threshold is never below 0, so reserved spawns marked -1 never pass.
        maxMinSqrMagnitude = Mathf.Min(maxMinSqrMagnitude, 400);

        List<UnityEngine.Vector2> acceptablePositions = new List<UnityEngine.Vector2>();

        for (int i = 0; i < sqrMagnitudes.Count; ++i)
        {
            if (sqrMagnitudes[i] >= maxMinSqrMagnitude)
            {
                acceptablePositions.Add(_mapConfig.spawnPositions[i]);
            }
        }

        // Reached only when every spawn is reserved; then any spawn is chosen at random, reserved
        // ones included.
        if (acceptablePositions.Count == 0)
        {
            acceptablePositions.Clear();
            int randomIndex = UnityEngine.Random.Range(0, _mapConfig.spawnPositions.Count);
            acceptablePositions.Add(_mapConfig.spawnPositions[randomIndex]);
        }

        int index = UnityEngine.Random.Range(0, acceptablePositions.Count);
        UnityEngine.Vector2 randomSpawnPos = acceptablePositions[index];
        // IndexOf returns the first match, so two equal spawn positions share one reservation
        // index.
        _reservedSpawnsIndex.Add(_mapConfig.spawnPositions.IndexOf(randomSpawnPos));
        _reservedSpawnsExpireTime.Add(Time.time + 2);

        return new UnityEngine.Vector3(randomSpawnPos.x, 0, randomSpawnPos.y);
    }

    private IEnumerator respawnGhostCoroutine(GhostHandler ghostHandler)
    {
        // Waits respawnTime (3 s by default), then places the ghost and gives it 4 s of god mode.
        yield return new WaitForSeconds(respawnTime);
        ghostHandler.respawn(getSafestSpawnPosition(), 0f);
        ghostHandler.GetComponent<HealthHandler>().SetGodMode(true, "RespawnProtection", 4f);
    }

    private void respawnGhost(GhostHandler ghostHandler)
    {
        StartCoroutine(respawnGhostCoroutine(ghostHandler));
    }

    /// <summary>
    /// Started by Update when the local player dies; the early exit and the flag stop two respawns
    /// from overlapping.
    /// </summary>
    private IEnumerator respawnPlayer()
    {
        if (_playerRespawning)
        {
            yield break;
        }
        
        _playerRespawning = true;
        yield return new WaitForSeconds(respawnTime);
        
        GameObject player = LevelController.Instance.player;
        // The spawn is picked after the delay, so it reflects where living objects are at that
        // moment.
        player.GetComponent<PlayerController>().respawnPlayer(getSafestSpawnPosition());
        
        player.GetComponent<HealthHandler>().SetGodMode(true, "RespawnProtection", 4f);
        _playerRespawning = false;
    }
    
    private void scoreGhostKill(GhostHandler ghostHandler)
    {
        // Takes the ghost's last attacker from its own PlayerHealthHandler and scores the kill the
        // same way as a player death.
        GameObject attacker = ghostHandler.GetComponent<PlayerHealthHandler>().getLastAttackerNotCleared();
        scoreKill(ghostHandler.gameObject, attacker);
    }
    
    /// <summary>
    /// Credits the kill to the attacker's PlayerController, or to the owner of a PlayerSpawned
    /// object when the attacker is one. If neither resolves, the kill is not scored or shown,
    /// though a local player death is still counted. Names come from each controller's label text
    /// and must match keys added by PlayerSpawn.
    /// </summary>
    private void scoreKill(GameObject killedPlayer, GameObject attacker)
    {
        PlayerController attackerController = attacker.GetComponent<PlayerController>();
        if (attackerController == null)
        {
            var playerSpawned = attacker.GetComponent<PlayerSpawned>();
            if (playerSpawned)
            {
                var playerOwner = playerSpawned.getOwner();
                if (playerOwner)
                {
                    attackerController = playerOwner.GetComponent<PlayerController>();
                }
            }
        }


        if (killedPlayer == LevelController.Instance.player)
        {
            _playerDeathCount++;
        }
        if (attackerController != null)
        {
            PlayerController killedPlayerController = killedPlayer.GetComponent<PlayerController>();
            string killedName = killedPlayerController.playerNameText.text;
            string attackerName = attackerController.playerNameText.text;
            _liveEventsInGameHelper.killedPlayersTable.ShowKill(new LiveEventPlayerKillShowHandler.PlayerKilledShow(attackerName, killedName, killedPlayerController.GetComponent<HealthHandler>().getLastAttackSource()));
            
            // A self-kill scores nothing but still refreshes the board entry.
            if (attackerController.gameObject != killedPlayer)
            {
                _scores[attackerName] += 1;
            }
            
            int score = _scores[attackerName];
            // Rewards go only to attackers without a GhostHandler.
            bool playerKillFeedback = attackerController.GetComponent<GhostHandler>() == null;

            this._scoreboard.setBoardScore(attackerName, score.ToString(), score, playerKillFeedback);
            
            if (playerKillFeedback) {
                // The reward index is the attacker's new score, clamped to the last reward. With 5
                // rewards, the first kill uses rewards[1] and a seventh kill uses rewards[4]. Both
                // reward lists must be non-empty.
                int rewardIndex = score;
                if (rewardIndex >= this._liveEvent.rewards.Count) {
                    rewardIndex = this._liveEvent.rewards.Count - 1;
                }
                _liveEventsInGameHelper.waveClearedPanelHandlerSmall.SetReward(_liveEvent.rewards[rewardIndex].rewardType,
                                                                               _liveEvent.rewards[rewardIndex].amount, 
                                                                               null, 
                                                                               false,
                                                                               killedName);
                // Rank points use the same clamped-score rule on their own list.
                int rankPointIndex = Mathf.Min(score, _liveEvent.rankPointsRewards.Count - 1);

                
                if (!rewardsWonDict.ContainsKey(_liveEvent.rewards[rewardIndex].rewardType)) {
                    rewardsWonDict.Add(_liveEvent.rewards[rewardIndex].rewardType, rewardsWon.Count);
                    rewardsWon.Add(  new RewardProgressBar.RewardItem(_liveEvent.rewards[rewardIndex].rewardType, 0, null, 0));
                    rewardsWon[rewardsWon.Count - 1].rewardType = _liveEvent.rewards[rewardIndex].rewardType;
                }
                rewardsWon[rewardsWonDict[_liveEvent.rewards[rewardIndex].rewardType]].rewardAmount += _liveEvent.rewards[rewardIndex].amount;
                rewardsWon[rewardsWonDict[_liveEvent.rewards[rewardIndex].rewardType]].rewardRankPoints += _liveEvent.rankPointsRewards[rankPointIndex];
            }
        }
    }

    /// <summary>
    /// Rebuilds the progress bar from the accumulated reward tally and shows it at full progress.
    /// </summary>
    public void FillEndRewards(RewardProgressBar rewardProgressBar) {
        rewardProgressBar.clearRewards();
        rewardProgressBar.SetRewardsList();
        for (int i = 0; i < rewardsWon.Count; i++) {
            rewardProgressBar.addReward(rewardsWon[i].rewardType, rewardsWon[i].rewardAmount, rewardsWon[i].chest, rewardsWon[i].rewardRankPoints);
        }
        
        rewardProgressBar.gameObject.SetActive(true);
        rewardProgressBar.setProgress(1);
    }
    
    public Dictionary<string, int> GetScores()
    {
        return _scores;
    }

    public int getPlayerPosition()
    {
        return _scoreboard.getPlayerPosition();
    }

    public int getPlayerDeathCount()
    {
        return _playerDeathCount;
    }

    #endregion


    #region DebugMethods

    /// <summary>
    /// Forces a result: on success the player's score becomes 10. It then tallies rewards for
    /// indices 0 to score-1, clamped to the last reward, so a score of 3 with 2 rewards adds
    /// rewards 0, 1 and 1, before ending the match.
    /// </summary>
    public void DebugEnd(bool success)
    {
        if (success)
        {
            _scores[GameData.Instance.getPlayerName()] = 10;
        }

        for (int i = 0; i < GetPlayerScore(); i++)
        {
            int rewardIndex = i;
            if (rewardIndex >= _liveEvent.rewards.Count)
            {
                rewardIndex = _liveEvent.rewards.Count - 1;
            }

            int rankPointIndex = Mathf.Min(i, _liveEvent.rankPointsRewards.Count - 1);
            

            if (!rewardsWonDict.ContainsKey(_liveEvent.rewards[rewardIndex].rewardType))
            {
                rewardsWonDict.Add(_liveEvent.rewards[rewardIndex].rewardType, rewardsWon.Count);
                rewardsWon.Add(new RewardProgressBar.RewardItem(_liveEvent.rewards[rewardIndex].rewardType, 0, null, 0));
                rewardsWon[rewardsWon.Count - 1].rewardType = _liveEvent.rewards[rewardIndex].rewardType;
            }

            rewardsWon[rewardsWonDict[_liveEvent.rewards[rewardIndex].rewardType]].rewardAmount += _liveEvent.rewards[rewardIndex].amount;
            rewardsWon[rewardsWonDict[_liveEvent.rewards[rewardIndex].rewardType]].rewardRankPoints += _liveEvent.rankPointsRewards[rankPointIndex];

        }
        endMatch();
        
    }
    
    #endregion

    #region Time

    void SetTime(float inTime) {
        _timerUpdateTime = 0;
        // Seconds become whole ticks, so 5 s is stored as 500.
        _timerFrameCount = encodeTimer((long)(inTime * TIMER_UPDATE_RATE));
    }
    
    public float GetTime() {
        return decodeTimer(_timerFrameCount) / (float)TIMER_UPDATE_RATE;
    }
    
    long encodeTimer(long x) {
        // decodeTimer reverses this, so every change decodes, adjusts and re-encodes the count.
        return x ^ 0xDEADC0DE ^ ((x ^ 0xC0DE) & 0xFFFF) << 16;
    }
    
    long decodeTimer(long x) {
        return x ^ ((x & 0xFFFF) << 16) ^ 0xDEADC0DE;
    }
    
    /// <summary>
    /// Counts down in fixed 1/100-second ticks and carries leftover frame time forward. A 0.025 s
    /// frame removes two ticks and keeps 0.005 s for the next frame.
    /// </summary>
    public void UpdateTimer() {
        _timerUpdateTime += Time.deltaTime;
        while (_timerUpdateTime >= 1.0f / TIMER_UPDATE_RATE) {
            _timerUpdateTime -= 1.0f / TIMER_UPDATE_RATE;
            _timerFrameCount = encodeTimer(decodeTimer(_timerFrameCount) - 1);
        }
    }

    /// <summary>
    /// Reacts once per whole countdown second. Seconds 5 and 4 only update lastCountDownSecond; 3,
    /// 2 and 1 animate the digit with its sound; 0 shows the start text and starts the match. Four
    /// seconds into a 5 s countdown, 100 ticks remain, GetTime returns 1.0 and "1" is shown.
    /// </summary>
    private void UpdateCounter()
    {
        if (countDownHandler != null)
        {
            float tl = GetTime();

            int seconds = (int) tl;
            
            // The first frame reads 5, which differs from the initial 0, so the counter is tracked
            // from the start.
            if (seconds <= 5 && seconds != lastCountDownSecond)
            {
                if (seconds > 0 && seconds < 4) {
                    countDownHandler.SetStartScale(2.0f);
                    countDownHandler.SetStandardScale(1.0f);
                    countDownHandler.SetEndScale(1.0f);

                    countDownHandler.AnimateCounter(seconds.ToString());

                    if (seconds == 3)
                    {
                        AudioManager.Instance.playSound(SoundIds.SOUND_HORDE_COUNT_3);

                    }
                    else if (seconds == 2)
                    {
                        AudioManager.Instance.playSound(SoundIds.SOUND_HORDE_COUNT_2);

                    }
                    else if (seconds == 1)
                    {
                        AudioManager.Instance.playSound(SoundIds.SOUND_HORDE_COUNT_1);
                    }
                }
                else if (seconds == 0)
                {
                    countDownHandler.SetStartScale(1.5f);
                    countDownHandler.SetStandardScale(0.75f);
                    countDownHandler.SetEndScale(0.75f);

                    string counterText = Localizer.text("START_DEATHMATCH");
                    // Each word of the localized start text goes on its own line.
                    counterText = counterText.Replace(" ", "\n");
                    
                    countDownHandler.AnimateCounter(counterText);
                    AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_SHOW);
                    StartMatch();
                }

                lastCountDownSecond = seconds;
            }
        }
    }

    private void getCoutdownHandler()
    {
       // Reuses the helper's coop full-screen counter; while it is null UpdateCounter does nothing
       // and the match never starts.
       countDownHandler = _liveEventsInGameHelper.coopFullScreenCountDownHandler;
    }

    #endregion

    /// <summary>
    /// Ends the pre-match phase: Update now runs match logic instead of the countdown. The match
    /// clock starts, and every player LevelController lists is enabled again after PlayerSpawn
    /// froze it.
    /// </summary>
    private void StartMatch()
    {
        matchStarted = true;
        initTimer();
        List<GameObject> players = LevelController.Instance.getPlayers();
        for (int i = 0; i < players.Count; i++)
        {
            players[i].GetComponent<PlayerController>().enabled = true;
            players[i].GetComponent<PlayerController>().enablePlayer();
        }
        ingameActionPanel.SetActive(true);
    }
}
