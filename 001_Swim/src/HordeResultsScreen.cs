/*
 * Drives the end-of-run screens of a horde live event. showResults is the entry point. On success
 * it starts leaderboard submission on the sibling HordeSendLeaderboardScore and shows the victory
 * panel. After 5 real-time seconds, or sooner through showHordeResults, the results panel appears;
 * on failure the failure screen leads to the same results panel. The results panel fills in the
 * best time, the wave rewards and the earned rank points, plus a local leaderboard on failure.
 * Rank points are committed to GameData as they are shown, while coins, gems, chests and event
 * progress are granted only in endGame, which the back and repeat buttons call before a scene
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AdvancedFPSCounter;
using VGAppsFlyer;

public class HordeResultsScreen : MonoBehaviour
{
    [Header("Screens")]
    public GameObject victoryPanel;
    public FailureScreenHandler failureScreen;
    public GameObject resultsPanel;
    public GameObject leaderboardsPopup;
    public ChestOpeningPanelHandler chestOpeningPanel;

    [Header("Main Screen")]
    public GameObject failureHeader;
    public GameObject successHeader;
    public float successScreenWidth;
    /// <summary>
    /// Failure width of the results panel; successScreenWidth replaces it on success.
    /// </summary>
    float _failureScreenWidth;

    [Header("Score Panel")]
    public GameObject scoresContainer;
    public GameObject currentScoreContainer;
    public Text currentScore;
    public GameObject bestScoreContainer;
    public Text bestScore;
    public GameObject newHighScore;

    [Header("Reward Panel")]
    public RewardProgressBar resultsScreenRewards;

    [Header("Rank Panel")]
    public RankPointsHandler rankPointsHandler;
    public GameObject rankPointsEarnedContainer;

    [Header("Leaderboards Panel")]
    public RectTransform LeaderboardsContainer;
    public GameObject leaderboardsFinishHordeInfo;
    public LeaderboardHandler leaderboardsPanel;

    [Header("Buttons")]
    public GameObject backToMenuButton;
    public GameObject repeatButton;
    public GameObject continueButton;

    [Header("Objects To Hide")]
    public List<GameObject> objectsToHide;
    CanvasGroup _victoryGroup;
    ParticleSystem _victoryParticles;
    /// <summary>
    /// Pending 5-second coroutine that opens the results panel by itself; showHordeResults stops it
    /// so the results are not opened a second time.
    /// </summary>
    Coroutine _autoContinueRoutine;
    LiveEvent _liveEvent;
    /// <summary>
    /// Rank points granted by the last handleRankPoints call; also reported in the horde.end event.
    /// </summary>
    int _rankPointsEarned;
    /// <summary>
    /// Number of reward waves already paid out in rank points; -1 until the first payout, so
    /// getRankPointsEarned counts from wave 0.
    /// </summary>
    int _lastRewardGainedIndex = -1;
    int _localLeaderboardId;

    void Awake()
    {
        // Read in Awake, before any showHordeResults call resizes the panel, so it holds the width
        // set up in the scene.
        _failureScreenWidth = resultsPanel.GetComponent<RectTransform>().sizeDelta.x;
    }

    void Start()
    {
        initializeVictoryPanel();
    }

    void Update()
    {
        if (victoryPanel.activeSelf && resultsPanel.activeInHierarchy && _victoryGroup.alpha > 0)
        {
            fadeOutVictoryPanel();
        }
    }

    void OnEnable()
    {
        // Refreshed on each enable; showResults activates this object, so the cache is set before
        // the results code reads rank rewards, tournament id and event type from it.
        _liveEvent = GameData.Instance.getSessionLiveEvent();
    }

    void OnDisable()
    {
        // Undoes showResults: gameplay resumes, the back-button action is cleared and the hidden
        // objects come back, unless endGame has already emptied objectsToHide.
        LevelController.Instance.gameRunning = true;
        GameData.Instance.setAndroidBackButtonAction(null);
        setObjectsToHideActiveState(true);
        resultsPanel.SetActive(false);
    }

    void initializeVictoryPanel()
    {
        _victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
        _victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();
    }

    void fadeOutVictoryPanel()
    {
        // Alpha drops by 2 per real second, so a full fade from 1 takes 0.5 s whatever
        // Time.timeScale is; the particle start alpha copies it.
        _victoryGroup.alpha -= Time.unscaledDeltaTime * 2f;

        var color = _victoryParticles.main.startColor.color;
        color.a = _victoryGroup.alpha;

        var main = _victoryParticles.main;
        main.startColor = color;
    }

    void showVictoryPanel()
    {
        // The coroutine opens the results as a success after 5 real seconds unless
        // showHordeResults is called sooner, which stops it.
        _autoContinueRoutine = StartCoroutine(delayedShowHordeResults(true));
        victoryPanel.GetComponent<Button>().enabled = true;
        victoryPanel.SetActive(true);
        scaleInPanel(victoryPanel);
        AudioManager.Instance.playMusic(SoundIds.MUSIC_VICTORY_JINGLE);
    }

    void setObjectsToHideActiveState(Boolean activeState)
    {
        for (int i = 0; i < objectsToHide.Count; i++)
        {
            objectsToHide[i].SetActive(activeState);
        }
    }

    void scaleInPanel(GameObject panel)
    {
        Hashtable scaleArgs = new Hashtable();
        scaleArgs.Add("easeType", iTween.EaseType.spring);
        scaleArgs.Add("scale", new Vector3(10, 10, 10));
        scaleArgs.Add("time", 0.5f);
        scaleArgs.Add("islocal", true);
        scaleArgs.Add("movetopath", false);
        // Resetting to one first makes one the end scale of the ScaleFrom tween, which springs
        // down from 10 times over 0.5 s, even if an earlier tween left the panel mid-way.
        panel.transform.localScale = Vector3.one;
        iTween.ScaleFrom(panel.gameObject, scaleArgs);
    }

    void initRewards(RewardProgressBar rewardProgressBar)
    {
        HordeModeController.Instance.initializeRewards(rewardProgressBar);
    }

    IEnumerator scaleInRankPoints(float delay, int rankPoints)
    {
        // Waits in real time, so the delay is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(delay);

        // rankPoints is a running total, so each later coroutine overwrites the text with a larger
        // sum.
        rankPointsHandler.rankPointsEarnedText.text = "+" + rankPoints;
        rankPointsHandler.rankPointsEarnedText.gameObject.SetActive(true);

        // Reset to one so the tween ends at normal size and repeated pop-ins don't compound.
        rankPointsEarnedContainer.transform.localScale = Vector3.one;
        Hashtable scaleArgs = new Hashtable();
        scaleArgs.Add("scale", Vector3.one * 3);
        scaleArgs.Add("time", 0.5f);
        scaleArgs.Add("ignoretimescale", true);
        scaleArgs.Add("easetype", "spring");
        iTween.ScaleFrom(rankPointsEarnedContainer, scaleArgs);
    }

    void animateRewards(RewardProgressBar rewardProgressBar)
    {
        // Wave i pops in at 1 + 0.3 i seconds, and for each wave not yet paid out a coroutine
        // shows the running rank-point total at the same moment. The total is computed now, before
        // handleRankPoints moves _lastRewardGainedIndex. For example, rewards 10, 20, 30 with
        // three waves gained and none paid show +10, +30 and +60 at 1.0, 1.3 and 1.6 s.
        for (int i = 0; i < rewardProgressBar.getNumberOfGainedRewards(); i++)
        {
            rewardProgressBar.scaleInReward(i, 1 + i * 0.3f);

            if (_lastRewardGainedIndex <= i)
            {
                StartCoroutine(scaleInRankPoints(1f + i * 0.3f, getRankPointsEarned(i + 1)));
            }
        }
    }

    void showFailureScreen()
    {
        failureScreen.showFailureScreen();
        // After 5 real seconds the results open as a failure, unless showHordeResults is called
        // sooner.
        _autoContinueRoutine = StartCoroutine(delayedShowHordeResults(false));
        AudioManager.Instance.playMusic(SoundIds.MUSIC_FAIL_JINGLE);
    }

    IEnumerator delayedShowHordeResults(bool success)
    {
        yield return new WaitForSecondsRealtime(5f);
        showHordeResults(success);
    }

    void updateHordeTimeScore(bool success)
    {
        // The live event's tournament id keys the stored best time.
        int currentLevelIdx = GameData.Instance.getSessionLiveEvent().tournamentId;
        var currentScoreValue = HordeModeController.Instance.getHordeTime();
        float bestScoreValue = GameData.Instance.getLiveEventBestTime(currentLevelIdx);
        // A lower time is better and a negative stored best means none yet; only a successful run
        // can set it. For example, best -1 and a 95.2 s win store 95.2 and show the new-record
        // badge.
        if (success && (currentScoreValue < bestScoreValue || bestScoreValue < 0))
        {
            GameData.Instance.setLiveEventBestTime(currentScoreValue, currentLevelIdx);
            bestScoreValue = currentScoreValue;
            newHighScore.SetActive(true);
            bestScoreContainer.SetActive(true);
        }
        else
        {
            newHighScore.SetActive(false);
        }

        // The current time shows only on success.
        currentScoreContainer.SetActive(success);
        if (success)
        {
            currentScore.text = HordeModeController.Instance.getHordeTimeString();
        }
        // A failed run with no best time on record hides the best row; with the current row also
        // hidden, scoresContainer then hides too.
        if (!success && bestScoreValue < 0)
        {
            bestScoreContainer.SetActive(false);
        }
        else
        {
            bestScore.text = HordeModeController.Instance.getHordeTimeString(bestScoreValue);
        }
        scoresContainer.SetActive(currentScoreContainer.gameObject.activeSelf || bestScoreContainer.gameObject.activeSelf);
    }

    /// <summary>
    /// Sums rankPointsRewards for waves from _lastRewardGainedIndex (from 0 while it is -1) up to
    /// waveCount - 1, so waves already paid are skipped. For example, rewards 10, 20, 30, 40 with
    /// index 2 and waveCount 4 give 30 + 40 = 70. waveCount must not exceed the length of
    /// rankPointsRewards.
    /// </summary>
    int getRankPointsEarned(int waveCount)
    {
        int total = 0;
        for (int i = 0; i < waveCount; i++)
        {
            if (i >= _lastRewardGainedIndex)
            {
                total += _liveEvent.rankPointsRewards[i];
            }
        }
        return total;
    }

    void handleRankPoints()
    {
        var numberOfGainedRewards = resultsScreenRewards.getNumberOfGainedRewards();

        // Pays only when the gained wave count differs from the last payout, so a repeated call
        // with the same count grants nothing.
        if (_lastRewardGainedIndex != numberOfGainedRewards)
        {
            _rankPointsEarned = getRankPointsEarned(numberOfGainedRewards);

            _lastRewardGainedIndex = numberOfGainedRewards;
            // Both timings grow by 0.3 s per wave so the bar moves after the wave pop-ins; 3 waves
            // give a delay of 1.4 s and a duration of 2.4 s.
            var delay = 0.5f + numberOfGainedRewards * 0.3f;
            var duration = 1.5f + numberOfGainedRewards * 0.3f;
            // First snaps the bar to the stored total, then animates it to that total plus the new
            // points; both calls read GameData before addRankPoints commits the points.
            rankPointsHandler.setRankPoints(GameData.Instance.getPlayerRankLevel(), GameData.Instance.getPlayerRankPoints());
            rankPointsHandler.setRankPoints(GameData.Instance.getPlayerRankLevel(), GameData.Instance.getPlayerRankPoints() + _rankPointsEarned, delay, duration);

            addRankPoints();
        }
    }

    public void showHordeResults(Boolean success)
    {
        failureScreen.gameObject.SetActive(false);

        leaderboardsPopup.SetActive(false);
        leaderboardsFinishHordeInfo.SetActive(false);

        victoryPanel.GetComponent<Button>().enabled = false;
        victoryPanel.SetActive(false);
        // Stops the automatic timer so that an earlier call isn't followed by a second one.
        if (_autoContinueRoutine != null)
        {
            StopCoroutine(_autoContinueRoutine);
            _autoContinueRoutine = null;
        }

        if (success)
        {
            failureScreen.hideReviveButtons();
        }

        updateHordeTimeScore(success);
        failureHeader.SetActive(!success);
        successHeader.SetActive(success);
        // Success shows only Continue; failure shows Back, Repeat and the local leaderboard.
        LeaderboardsContainer.gameObject.SetActive(!success);

        backToMenuButton.SetActive(!success);
        repeatButton.SetActive(!success);
        continueButton.SetActive(success);

        AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_SHOW);

        var rectTr = resultsPanel.GetComponent<RectTransform>();
        float width = success ? successScreenWidth : _failureScreenWidth;
        rectTr.sizeDelta = new Vector2(width, rectTr.sizeDelta.y);
        resultsPanel.SetActive(true);
        scaleInPanel(resultsPanel);
        // Rewards are initialized before animateRewards and handleRankPoints read the gained wave
        // count from the same bar.
        initRewards(resultsScreenRewards);
        // Hidden until the first scaleInRankPoints coroutine shows it.
        rankPointsHandler.rankPointsEarnedText.gameObject.SetActive(false);
        animateRewards(resultsScreenRewards);
        handleRankPoints();

        // The leaderboard is fetched only on failure, where its container is shown.
        if (!success)
        {
            StartCoroutine(refreshLeaderboards());
        }
    }

    public void showResults(Boolean success)
    {
        // Stops gameplay and hides the listed objects; OnDisable reverses both.
        LevelController.Instance.gameRunning = false;
        GameData.Instance.disableAndroidBackButton();
        setObjectsToHideActiveState(false);
        gameObject.SetActive(true);

        if (success)
        {
            var playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
            playerHealthHandler.SetGodMode(true, "HordeResultsScreen.showResults", -1);

            // Needs a HordeSendLeaderboardScore on this same GameObject; it submits the run time
            // while the victory panel shows.
            GetComponent<HordeSendLeaderboardScore>().sendScore();

            showVictoryPanel();

            // The flawless trophy needs no failure in the current mission and zero total damage to
            // the player.
            if (GameData.Instance.GetFailureCountInCurrentMission() == 0 && playerHealthHandler.getTotalDamage() == 0)
            {
                TrophiesManager.SetTrophyProgressToCompleted(GameData.Instance.getTrophies().FinishEventFlawless);
            }
        }
        else
        {
            victoryPanel.SetActive(false);
            showFailureScreen();
        }
    }

    /// <summary>
    /// On failure the id request is retried after 0.5 s, with no limit on attempts. A negative id
    /// means there is no local leaderboard, so leaderboardsFinishHordeInfo takes the panel's place.
    /// Otherwise the panel is pointed at the league for this event's type and level and refreshed.
    /// </summary>
    void refreshLeaderboardsGetIdCompleted(bool success, int leaderboardId)
    {
        if (!success)
        {
            StartCoroutine(refreshLeaderboards(0.5f));
            return;
        }

        leaderboardsPanel.SetThrobberActive(false);
        if (leaderboardId < 0)
        {
            leaderboardsPanel.gameObject.SetActive(false);
            leaderboardsFinishHordeInfo.SetActive(true);
            leaderboardsPanel.Throbber.SetActive(false);
            return;
        }
        leaderboardsPanel.gameObject.SetActive(true);
        _localLeaderboardId = leaderboardId;

        leaderboardsPanel.local.SetTournament(GameData.Instance.getTournamentLeagueIndex(_liveEvent.eventType, _liveEvent.eventLevel), _liveEvent.eventLevel);
        leaderboardsPanel.SetLocalLeaderboardId(_localLeaderboardId, false);
        leaderboardsPanel.ResfreshLeaderboard();
    }

    IEnumerator refreshLeaderboards(float delay = 0)
    {
        // The throbber stays on until the id callback either turns it off or retries through this
        // coroutine.
        leaderboardsPanel.SetThrobberActive(true);
        yield return new WaitForSecondsRealtime(delay);
        LeaderboardController.Instance.GetLeaderboardId(_liveEvent.tournamentId, refreshLeaderboardsGetIdCompleted);
    }

    void addRankPoints()
    {
        GameData.Instance.addPlayerRankPoints(_rankPointsEarned);
    }

    void claimRewards()
    {
        // Nothing is granted once the live event being played has finished.
        if (GameData.Instance.isCurrentlyPlayedLiveEventFinished())
        {
            return;
        }

        // Coin, gem and chest rewards are looked up with the progress stored before this run; this
        // run's wave count is written back only further down.
        var numberOfGainedRewards = GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId);
        var coinsReward = resultsScreenRewards.getCoinsReward(numberOfGainedRewards);
        GameData.Instance.addCoins(coinsReward, "Horde", true);

        var gemsReward = resultsScreenRewards.getGemsReward(numberOfGainedRewards);
        GameData.Instance.addGems(gemsReward, "Horde", true);

        var chestReward = resultsScreenRewards.getChestReward(numberOfGainedRewards);
        // A chest opens the chest panel, which endGame then hands the scene to load.
        if (chestReward != null)
        {
            chestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>
            {
                chestReward
            };
            chestOpeningPanel.SendPurchaseAnalytics = false;
            chestOpeningPanel.gameObject.SetActive(true);
        }

        // Progress and completion are recorded only while the live event end timestamp is greater
        // than zero.
        if (GameData.Instance.getLiveEventEndTimestamp() > 0)
        {
            // Stored progress only rises; a run with fewer waves than the stored count leaves it
            // as it is.
            if (resultsScreenRewards.getNumberOfGainedRewards() > GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId))
            {
                GameData.Instance.setLiveEventProgress(_liveEvent.tournamentId, resultsScreenRewards.getNumberOfGainedRewards());
            }

            // A getProgress of 1 or more counts as a full bar and marks the event finished once.
            bool isProgressFull = resultsScreenRewards.getProgress() >= 1;

            if (isProgressFull && !GameData.Instance.isLiveEventFinished(_liveEvent.tournamentId))
            {
                GameData.Instance.setLiveEventFinished(_liveEvent.tournamentId);

                // When all live events are now finished, the finish-every-event trophy is granted
                // and the events-end notification is cancelled.
                if (LiveEventsController.Instance.wasAllLiveEventsFinished())
                {
                    TrophiesManager.SetTrophyProgressToCompleted(GameData.Instance.getTrophies().FinishEveryLiveEvent);
                    PushNotificationsManager.Instance.CancelNotification(LocalPushNotificationIds.NOTIFY_EVENTS_END);
                }
            }
        }

        // Saved at the end, also when the timestamp check skips the progress update.
        GameData.Instance.savePlayerData();
    }

    void sendHordeEndEvent()
    {
        GameData gameData = GameData.Instance;
        LiveEvent liveEvent = gameData.getSessionLiveEvent();

        // Median FPS, or 0 when no AFPSCounter exists.
        int fps = AFPSCounter.Instance ? AFPSCounter.Instance.CountFPSMedian() : 0;

        var player = LevelController.Instance.player;
        GameData.Instance.SetPlayerHealthAtTheEndOfMission(player.GetComponent<HealthHandler>().getHealthPercentage());
        int numberOfFinishedStages = 0;
        // Counts the finished horde events among the active ones. It runs after claimRewards, so
        // this level is already counted.
        foreach (LiveEvent hordeEvent in LiveEventsController.Instance.getEvents(true))
        {
            if (hordeEvent.eventType == "HORDE" && GameData.Instance.isLiveEventFinished(hordeEvent.tournamentId))
            {
                numberOfFinishedStages++;
            }
        }
        var eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("playerLevel", gameData.getPlayerLevel());
        // Reads the first three active skills, so getActiveSkills must return at least three
        // entries.
        eventBuilder.AddParam("skillNr1Name", gameData.getActiveSkills()[0]);
        eventBuilder.AddParam("skillNr1Used", gameData.getItemUsed(0));
        eventBuilder.AddParam("skillNr2Name", gameData.getActiveSkills()[1]);
        eventBuilder.AddParam("skillNr2Used", gameData.getItemUsed(1));
        eventBuilder.AddParam("skillNr3Name", gameData.getActiveSkills()[2]);
        eventBuilder.AddParam("skillNr3Used", gameData.getItemUsed(2));
        eventBuilder.AddParam("fps", fps);
        eventBuilder.AddParam("lowestHp", gameData.getLowestHealthPercentage());
        eventBuilder.AddParam("finalHp", gameData.GetPlayerHealthPercentage());
        eventBuilder.AddParam("enemiesKilled", gameData.getSessionKillCount());
        eventBuilder.AddParam("enemiesSpawned", gameData.GetSessionEnemySpawnCount());
        eventBuilder.AddParam("weaponName", gameData.getActiveWeapon().name);
        eventBuilder.AddParam("attackButtonUse", gameData.getAttackButtonUse());
        eventBuilder.AddParam("cost", liveEvent.entranceFeeCost);
        eventBuilder.AddParam("costCurrency", liveEvent.entranceFeeCurrency);
        eventBuilder.AddParam("time", gameData.getSessionLength());
        // One more than the highest completed level.
        eventBuilder.AddParam("topMission", gameData.getHighestCompletedLevel() + 1);
        // eventLevel is zero-based, so type HORDE with level 0 gives "HORDE LEVEL 1".
        eventBuilder.AddParam("name", liveEvent.eventType + " LEVEL " + (liveEvent.eventLevel + 1));
        eventBuilder.AddParam("finishedStages", numberOfFinishedStages);
        // totalStageWaves is the number of reward waves in the event; finishedStageWaves is the
        // number gained in this run.
        eventBuilder.AddParam("totalStageWaves", liveEvent.rewards.Count);
        eventBuilder.AddParam("finishedStageWaves", resultsScreenRewards.getNumberOfGainedRewards());
        eventBuilder.AddParam("weaponRequirement", $"{liveEvent.requiredWeaponName} {liveEvent.requiredWeaponLevel}");
        eventBuilder.AddParam("rankPoints", _rankPointsEarned);
        SWRVE.SendEvent("horde.end", eventBuilder);

        SWRVE.SendUserAttributes(false);

        AppsFlyerIntegration.TrackEvent("gameplay_online", null);
    }

    void endGame(string sceneToLoad)
    {
        // Emptying the list first means the OnDisable triggered below re-shows none of the hidden
        // objects.
        objectsToHide.Clear();
        gameObject.SetActive(false);
        // claimRewards may open the chest panel, which decides how the scene load below happens.
        claimRewards();
        sendHordeEndEvent();
        LevelInfo.Instance.cleanup();

        // With the chest panel open, the scene load is handed to it; otherwise the transition
        // starts now.
        if (chestOpeningPanel.gameObject.activeSelf)
        {
            chestOpeningPanel.SceneToLoad = sceneToLoad;
        }
        else
        {
            TransitionManager.Instance.transitionTo(sceneToLoad);
        }
    }

    void showLeaderboardPopup()
    {
        // Pops the whole results screen, not only the popup, from 2.5 times scale over 0.25 s,
        // whatever Time.timeScale is.
        leaderboardsPopup.gameObject.SetActive(true);
        transform.localScale = Vector3.one;

        iTween.ScaleFrom(gameObject,
            iTween.Hash("easeType", iTween.EaseType.spring,
                        "scale", new Vector3(2.5f, 2.5f, 2.5f),
                        "time", 0.25f,
                        "islocal", true,
                        "movetopath", false,
                        "ignoretimescale", true)
        );
    }

    public void backToMenu()
    {
        endGame("MainMenu");
    }

    public void repeatMission()
    {
        endGame("Game");
    }

    public void continueClicked()
    {
        // A pending rank-up popup is shown first and opens the leaderboard popup when continued;
        // the results panel closes in either case.
        if (GameData.Instance.shouldShowRankUpPopup())
        {
            rankPointsHandler.RankUpPopup.GetComponent<RankUpRewardPanel>().Show();
            rankPointsHandler.RankUpPopup.GetComponent<RankUpRewardPanel>().OnContinue = showLeaderboardPopup;
        }
        else
        {
            showLeaderboardPopup();
        }
        resultsPanel.SetActive(false);
    }
}
