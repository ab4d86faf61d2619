/*
 * Drives the end-of-run flow for a live event, from the victory or failure screens through the
 * results panel to claiming rewards and loading the next scene. showResults is the entry point:
 * success goes through an optional victory panel that hands off to showLiveEventResults after five
 * seconds, and failure goes through the failure screen. showLiveEventResults fills the score
 * panel, animates rewards and rank points, and on failure loads the local leaderboard. The button
 * callbacks close the flow: they may show a rank-up popup first, and then call endGame, which
 * claims rewards, sends analytics and changes scene. Most state is read from and written to
 * GameData.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AdvancedFPSCounter;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventResultsScreen : MonoBehaviour
{
    public LiveEventTimer liveEventTimer;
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
    /// Taken from the results panel's width in Awake, so failure results reuse the width the panel
    /// was laid out with.
    /// </summary>
    float _failureScreenWidth;
    [Header("Score Panel")]
    public GameObject scoresContainer;
    public GameObject currentScoreContainer;
    public Text currentScore;
    public GameObject bestScoreContainer;
    public Text bestScore;
    public GameObject newHighScore;
    public LiveEventTopPlayers versusScoreContainer;
    public Text bestScoreLabel;
    public Text resultScreenLabelText;

    [Header("Reward Panel")]
    public RewardProgressBar resultsScreenRewardsProgressBar;

    [Header("Rank Panel")]
    public RankPointsHandler rankPointsHandler;
    public GameObject rankPointsEarnedContainer;

    [Header("Leaderboards Panel")]
    public RectTransform LeaderboardsContainer;
    public GameObject leaderboardsFinishInfo;
    public GameObject leaderboardsTournamentOverInfo;
    public LeaderboardHandler leaderboardsPanel;

    [Header("Buttons")]
    public GameObject backToMenuButton;
    public GameObject repeatButton;
    public GameObject continueButton;

    [Header("Objects To Hide")]
    public List<GameObject> objectsToHide;
    /// <summary>
    /// Active states of objectsToHide, recorded on the first call to setObjectsToHideActiveState
    /// and reused on every later restore.
    /// </summary>
    List<bool> _objectsToHideInitialState;

    CanvasGroup _victoryGroup;
    ParticleSystem _victoryParticles;
    /// <summary>
    /// Pending five-second hand-off from the victory panel to the results panel; held so
    /// showLiveEventResults can cancel it when it is reached another way first.
    /// </summary>
    Coroutine _autoContinueRoutine;

    LiveEvent _liveEvent;
    /// <summary>
    /// Count of gained rewards already turned into rank points; -1 means none yet, so the first
    /// pass treats every reward as new.
    /// </summary>
    int _lastRewardGainedIndex = -1;
    int _rankPointsEarned;
    int _localLeaderboardId;

    /// <summary>
    /// Set by the menu and repeat buttons; once true, later showResults calls return at once.
    /// </summary>
    bool _gameEnded;
    bool _canShowVictoryPanel = true;

    void Awake()
    {
        // Read before any call to showLiveEventResults resizes the panel, so it holds the original
        // width.
        _failureScreenWidth = resultsPanel.GetComponent<RectTransform>().sizeDelta.x; 
    }

    void Start()
    {
        initializeVictoryPanel();
    }

    void Update()
    {
        // While the results panel is visible over a still-active victory panel, fade the victory
        // panel out one step per frame until its alpha reaches zero.
        if (victoryPanel.activeSelf && resultsPanel.activeInHierarchy && _victoryGroup.alpha > 0)
        {
            fadeOutVictoryPanel();
        }
    }

    void OnEnable()
    {
        // Runs before showResults continues, because showResults activates this object; the
        // session event is cached for the reward, rank and leaderboard code.
        pauseGame();

        _liveEvent = GameData.Instance.getSessionLiveEvent();
    }

    void OnDisable()
    {
        resumeGame();
        // resumeGame clears AdvertisementManager.GameFlowResume, so the hook is assigned after
        // that call and stays set to resumeGame once the screen closes.
        AdvertisementManager.GameFlowResume = resumeGame;

        GameData.Instance.setAndroidBackButtonAction(null);
        // Puts each hidden object back to the active state it had when first hidden; endGame
        // empties the list beforehand, so on scene exit nothing is restored.
        setObjectsToHideActiveState(true);

        resultsPanel.SetActive(false);
    }


    void pauseGame()
    {
        // The global volume flag is set on every open, but the level is paused only when the
        // player is dead; a winning run keeps the level running.
        GameData.Instance.GlobalFadeOutVolumeDisabled = true;

        HealthHandler playerHealth = LevelController.Instance.player.GetComponent<HealthHandler>();

        if (!playerHealth.isDead())
            return;

        // iTween switches to real time so panel tweens still run while the level is paused.
        iTween.Defaults.useRealTime = true;
        if (LevelController.Instance)
        {
            LevelController.Instance.pauseGame();
        }
    }

    void resumeGame()
    {
        GameData.Instance.GlobalFadeOutVolumeDisabled = false;

        iTween.Defaults.useRealTime = false;
        if (LevelController.Instance)
        {
            LevelController.Instance.resumeGame();
        }
        
        // Clears the advertisement resume hook so a later ad does not resume the game again.
        AdvertisementManager.GameFlowResume = null;
    }

    void initializeVictoryPanel()
    {
        _victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
        _victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();
    }

    void fadeOutVictoryPanel()
    {
        // Uses unscaled time at two alpha units per second, so a fully visible panel fades in
        // about half a second even when paused.
        _victoryGroup.alpha -= Time.unscaledDeltaTime * 2f;

        Color newVictoryPanelColor = _victoryParticles.main.startColor.color;
        newVictoryPanelColor.a = _victoryGroup.alpha;

        // The particle main module is a struct wrapper, so it is copied to a local before
        // startColor is assigned; the particle alpha follows the panel alpha.
        var victoryParticlesMainModule = _victoryParticles.main;
        victoryParticlesMainModule.startColor = newVictoryPanelColor;
    }

    public void DisableVictoryPanel()
    {
        _canShowVictoryPanel = false;
    }

    void showVictoryPanel()
    {
        // With the victory panel disabled, the trophy is still completed and the results are shown
        // at once, with no delay or jingle.
        if (!_canShowVictoryPanel)
        { 
            TrophiesManager.SetTrophyProgressToCompleted(GameData.Instance.getTrophies().PlayEvent);
            showLiveEventResults(true);
            return;
        }

        // Auto-continue: if nothing else opens the results first, they appear after five seconds.
        _autoContinueRoutine = StartCoroutine(delayedShowLiveEventResults(true));

        victoryPanel.GetComponent<Button>().enabled = true;
        victoryPanel.SetActive(true);
        scaleInPanel(victoryPanel);

        // Music
        AudioManager.Instance.playMusic(SoundIds.MUSIC_VICTORY_JINGLE);
        AudioManager.Instance.playSound(SoundIds.SOUND_VICTORY_PANEL);

        GetComponent<PlayMusic>().enabled = true;

        TrophiesManager.SetTrophyProgressToCompleted(GameData.Instance.getTrophies().PlayEvent);
    }

    void setObjectsToHideActiveState(bool activeState)
    {
        if (_objectsToHideInitialState == null)
        {
            // Lazy capture on the first call only, so states taken while objects are already
            // hidden never overwrite the originals.
            _objectsToHideInitialState = new List<bool>(objectsToHide.Count);
            for (int i = 0; i < objectsToHide.Count; i++)
            {
                _objectsToHideInitialState.Add(objectsToHide[i].activeSelf);
            }
        }

        if (activeState)
        {
            for (int i = 0; i < objectsToHide.Count; i++)
            {
                // Relies on objectsToHide keeping the same order and count as when states were
                // recorded.
                objectsToHide[i].SetActive(_objectsToHideInitialState[i]);
            }
        }
        else
        {
            for (int i = 0; i < objectsToHide.Count; i++)
            {
                objectsToHide[i].SetActive(false);
            }
        }
    }



    void scaleInPanel(GameObject panel)
    {
        Hashtable scaleArgs = new Hashtable(){
            {"easeType", iTween.EaseType.spring},
            {"scale", new Vector3(10,10,10)},
            {"time", .5f},
            {"islocal", true},
            {"movetopath", false}
        };

        // Reset to full size before ScaleFrom, so each call animates from ten times size down to
        // normal over half a second with a spring ease, even when called again.
        panel.transform.localScale = Vector3.one;
        iTween.ScaleFrom(panel.gameObject, scaleArgs);
    }



    /// <summary>
    /// Only the first controller found, checked in this order, fills the bar; if none exists the
    /// bar is left as it was.
    /// </summary>
    void initRewards(RewardProgressBar rewardProgressBar)
    {
        if (HordeModeController.Instance)
        {
            HordeModeController.Instance.initializeRewards(rewardProgressBar);
        }
        else if (BossFightEventController.Instance)
        {
            BossFightEventController.Instance.initializeRewards(rewardProgressBar);
        }
        else if (CoopEventController.Instance)
        {
            CoopEventController.Instance.FillEndRewards(rewardProgressBar);
        }
        else if (VersusModeController.Instance)
        {
            VersusModeController.Instance.FillEndRewards(rewardProgressBar);
        }
    }

    IEnumerator scaleInRankPoints(float delay, int rankPoints)
    {
        yield return new WaitForSecondsRealtime(delay);

        // Called with the total for the rewards up to that point, so the text shows a running sum
        // that grows with each pop.
        rankPointsHandler.rankPointsEarnedText.text = "+" + rankPoints;
        rankPointsHandler.rankPointsEarnedText.gameObject.SetActive(true);

        rankPointsEarnedContainer.transform.localScale = Vector3.one;
        Hashtable scaleArgs = new Hashtable
                                    {
                                        { "scale", Vector3.one * 3f },
                                        { "time", .5f },
                                        { "ignoretimescale", true },
                                        {"easetype", "spring"}
                                    };

        iTween.ScaleFrom(rankPointsEarnedContainer, scaleArgs);
    }

    void animateRewards(RewardProgressBar rewardProgressBar)
    {
        // Rewards appear one after another, 1s + 0.3s per index: indices 0, 1 and 2 land at 1.0s,
        // 1.3s and 1.6s.
        for (int i = 0; i < rewardProgressBar.getNumberOfGainedRewards(); i ++)
        {
            rewardProgressBar.scaleInReward(i, 1f + i * .3f);
            // Runs before handleRankPoints updates _lastRewardGainedIndex, so only rewards gained
            // since the last pass get a rank-point pop, timed with their reward.
            if (_lastRewardGainedIndex < i)
            {
                StartCoroutine(scaleInRankPoints(1f + i * .3f, getRankPointsEarned(i + 1)));
            }
        }
    }

    void showFailureScreen()
    {
        failureScreen.showFailureScreen();

        showLiveEventResults(false);
        // Music
        AudioManager.Instance.playMusic(SoundIds.MUSIC_FAIL_JINGLE);
    }

    IEnumerator delayedShowLiveEventResults(bool success)
    {
        // Five seconds of real time, so a paused level does not hold back the hand-off.
        yield return CoroutineUtils.Realtime.WaitFor5000Ms;
        showLiveEventResults(success);
    }

    private void updateTimeScore(bool success)
    {
        var eventid = GameData.Instance.getSessionLiveEvent().tournamentId;
        float time = liveEventTimer.getTime();
        float bestTime = GameData.Instance.getLiveEventBestTime(eventid);
        bool newBestTime = false;

        if (success)
        {
            // In coop a longer survival time beats the record; in other modes a shorter time wins,
            // and a negative stored best means no record yet.
            if (GameData.Instance.isLiveEventCoop())
            {
                if (time > bestTime)
                    newBestTime = true;  
            }
            else if (time < bestTime || bestTime < 0)
            {
                newBestTime = true;
            }
        }

        if (newBestTime)
        {
            // The record is saved only while the event end timestamp is positive, but it is still
            // shown as new on screen.
            if (GameData.Instance.getLiveEventEndTimestamp() > 0)
                GameData.Instance.setLiveEventBestTime(time, eventid);
            
            bestTime = time;
            newHighScore.SetActive(true);
            bestScoreContainer.SetActive(true);
        }
        else
        {
            newHighScore.SetActive(false);
        }

        currentScoreContainer.SetActive(success);
        if (success)
        {
            currentScore.text = liveEventTimer.getTimeString();
        }

        // On failure with no stored record the best-score row is hidden; in every other case it
        // shows the best time, which may be the one just set.
        if (!success && bestTime < 0)
        {
            bestScoreContainer.SetActive(false);
        }
        else
        {
            bestScore.text = liveEventTimer.getTimeString(bestTime);
        }

        bestScoreLabel.text = Localizer.text("HORDE_SEASON_END_BEST_TIME");

        if (GameData.Instance.isLiveEventCoop())
        {
            // Wave count is shown one-based, so a controller count of 4 reads as wave 5.
            resultScreenLabelText.text = string.Format(Localizer.text("COOP_WAVE_REACHED"), CoopEventController.Instance.GetWaveCount() + 1);
        }
        else
        {
            resultScreenLabelText.text = Localizer.text("RESULTS_SUCCESS");
        }

        // The whole score block is hidden when neither the current nor the best row is visible.
        scoresContainer.SetActive(currentScoreContainer.gameObject.activeSelf || bestScoreContainer.gameObject.activeSelf);
    }

    int getRankPointsEarned(int waveCount)
    {
        // Coop and versus take the sum from the progress bar's rank-point rewards; other modes add
        // the event's per-reward table.
        if (GameData.Instance.isLiveEventCoop() || GameData.Instance.isLiveEventVersus())
        {
            return resultsScreenRewardsProgressBar.getSumRankPointsReward(waveCount);
        }
        else
        {
            int sum = 0;
            for (int i = 0; i < waveCount; i++)
            {
                // Skips rewards already paid on an earlier pass: with _lastRewardGainedIndex 2 and
                // waveCount 4, only entries 2 and 3 are added; with -1, entries 0 to waveCount-1
                // are.
                if (i >= _lastRewardGainedIndex)
                {
                    sum += _liveEvent.rankPointsRewards[i];
                }
            }

            return sum;
        }
    }

    void handleRankPoints()
    {
        int waveCount = resultsScreenRewardsProgressBar.getNumberOfGainedRewards();

        // Does nothing when the gained-reward count has not changed since the last pass, so
        // showing results again never pays the same points twice.
        if (_lastRewardGainedIndex != waveCount)
        {
            if (GameData.Instance.isLiveEventCoop())
            {
                // Coop asks for one more reward than the bar reports as gained.
                _rankPointsEarned = getRankPointsEarned(waveCount + 1);
            }
            else
            {
                _rankPointsEarned = getRankPointsEarned(waveCount);
            }

            _lastRewardGainedIndex = waveCount;

            // Timing follows the reward pops: with 3 rewards the bar starts at 1.4s and animates
            // for 2.4s.
            float playerRankPointsDelay = 0.5f + waveCount * .3f;
            float playerRankPointsAnimTime = 1.5f + waveCount * .3f;

            // Shows the stored total immediately, then animates to total plus earned; both read
            // GameData before addRankPoints, so the animation starts from the pre-award value.
            rankPointsHandler.setRankPoints(GameData.Instance.getPlayerRankLevel(), GameData.Instance.getPlayerRankPoints(), 0);
            rankPointsHandler.setRankPoints(GameData.Instance.getPlayerRankLevel(), GameData.Instance.getPlayerRankPoints() + _rankPointsEarned, playerRankPointsDelay, playerRankPointsAnimTime);
            
            addRankPoints();
        }
    }

    public void showLiveEventResults(bool success)
    {
        failureScreen.gameObject.SetActive(false);
        leaderboardsPopup.SetActive(false);
        leaderboardsFinishInfo.SetActive(false);
        leaderboardsTournamentOverInfo.SetActive(false);
        victoryPanel.GetComponent<Button>().enabled = false;
        victoryPanel.SetActive(false);
        // Cancels the pending auto-continue, so reaching this method by another route does not
        // show the results a second time.
        if (_autoContinueRoutine != null)
        {
            StopCoroutine(_autoContinueRoutine);
            _autoContinueRoutine = null;
        }

        if (success)
        {
            failureScreen.hideReviveButtons();
        }

        // Versus shows a points score; every other mode shows a time.
        if (GameData.Instance.isLiveEventVersus())
        {
            UpdateVersusScore(success);
        }
        else
        {
            updateTimeScore(success);
        }

        failureHeader.SetActive(!success);
        successHeader.SetActive(success);
        LeaderboardsContainer.gameObject.SetActive(!success);

        backToMenuButton.SetActive(!success);
        repeatButton.SetActive(!success);
        continueButton.SetActive(success);

        AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_RESULTS_PANEL_SHOW);

        RectTransform resultsPanelRectTransform = resultsPanel.GetComponent<RectTransform>();

        // Success uses the configured width; failure uses the width recorded in Awake.
        float width = success ? successScreenWidth : _failureScreenWidth;
        resultsPanelRectTransform.sizeDelta = new Vector2(width, resultsPanelRectTransform.sizeDelta.y);

        resultsPanel.SetActive(true);
        scaleInPanel(resultsPanel);

        // The bar is filled before it is animated, since animateRewards and handleRankPoints both
        // read the gained count from it.
        initRewards(resultsScreenRewardsProgressBar);
        animateRewards(resultsScreenRewardsProgressBar);

        rankPointsHandler.rankPointsEarnedText.gameObject.SetActive(false);
        // The rank-up popup in the handler is allowed only on success.
        rankPointsHandler.canShowRankUpPopup = success;
        handleRankPoints();

        if (!success)
        {
            leaderboardsPanel.local.SetTournament(GameData.Instance.getTournamentLeagueIndex(_liveEvent.eventType, _liveEvent.eventLevel), _liveEvent.eventLevel);
            // Leaderboards load only on failure, because the success layout hides their container.
            StartCoroutine(refreshLeaderboards(0.0f));
        }
    }

    public IEnumerator showDelayedResults(bool success, float delay)
    {
        // Hides the listed objects for the whole delay, before the results themselves appear.
        setObjectsToHideActiveState(false);
        yield return new WaitForSecondsRealtime(delay);

        showResults(success);
    }

    public void showResults(bool success)
    {
        // Fills the bar first so getProgress reflects this run; a failure after full progress is
        // ignored, as is any call after a menu or repeat button was pressed.
        initRewards(resultsScreenRewardsProgressBar);
        if (_gameEnded || (!success && resultsScreenRewardsProgressBar.getProgress() >= 1))
        {
            return;
        }

        LevelController.Instance.gameRunning = false;
        GameData.Instance.disableAndroidBackButton();
        setObjectsToHideActiveState(false);
        // Activating the object runs OnEnable, which may pause the game and caches the session
        // event used below.
        gameObject.SetActive(true);

        if (success)
        {
			GameObject player = LevelController.Instance.player;
			player.GetComponent<PlayerController>().disablePlayer();
			HealthHandler playerHealthHandler = player.GetComponent<HealthHandler>();
			// God mode keeps the disabled player from taking damage while the victory and results
			// screens are up.
			playerHealthHandler.SetGodMode(true, "LiveEventResultsScreen.showResults", -1);

            GetComponent<LiveEventSendLeaderboardScore>().sendScore();

            showVictoryPanel();

            // Flawless only when this mission had no earlier failures and the player took no
            // damage at all.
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

    void refreshLeaderboardsGetIdCompleted(bool success, int leaderboardId)
    {
        // Unity's overloaded null check: the callback can arrive after this component was
        // destroyed, and then nothing may be touched.
        if (this == null)
        {
            return;
        }

        if (!success)
        {
            // A failed lookup retries after half a second through refreshLeaderboards, and keeps
            // retrying as long as the lookup fails and the conditions there still hold.
            StartCoroutine(refreshLeaderboards(.5f));
            return;
        }
        leaderboardsPanel.SetThrobberActive(false);
        // A negative id means there is no leaderboard to show, so the finish info is shown in
        // place of the panel.
        if (leaderboardId < 0)
        {
            leaderboardsPanel.gameObject.SetActive(false);
            leaderboardsFinishInfo.SetActive(true);
            leaderboardsPanel.Throbber.SetActive(false);
            return;
        }

        leaderboardsPanel.gameObject.SetActive(true);

        _localLeaderboardId = leaderboardId;
        // The second argument marks a versus leaderboard.
        leaderboardsPanel.SetLocalLeaderboardId(_localLeaderboardId, _liveEvent.eventType == "VERSUS");
        leaderboardsPanel.ResfreshLeaderboard();
    }

    IEnumerator refreshLeaderboards(float delay)
    {
        // Shows the tournament-over info and skips the lookup when a non-versus event has no
        // positive end timestamp, or a versus player has no positive score.
        if ((!GameData.Instance.isLiveEventVersus() && GameData.Instance.getLiveEventEndTimestamp() <= 0) ||
            (GameData.Instance.isLiveEventVersus() && VersusModeController.Instance.GetPlayerScore() <= 0))
        {
            leaderboardsTournamentOverInfo.SetActive(true);
            yield break;
        }

        leaderboardsPanel.SetThrobberActive(true);
        //Let players read the results screen and perhaps wait a short time to make sure that the server computed everything. 

        yield return new WaitForSecondsRealtime(delay);

        // Asynchronous; the result comes back through refreshLeaderboardsGetIdCompleted.
        LeaderboardController.Instance.GetLeaderboardId(_liveEvent.tournamentId, refreshLeaderboardsGetIdCompleted);
    }

    void addRankPoints()
    {
        GameData.Instance.addPlayerRankPoints(_rankPointsEarned);
    }

    void claimRewards()
    {
        // A finished standard event pays nothing more; coop and versus pay on every run.
        if (GameData.Instance.isCurrentlyPlayedLiveEventFinished() && !GameData.Instance.isLiveEventCoop() && !GameData.Instance.isLiveEventVersus())
        {
            return;
        }

        // Standard events pass the stored progress to the reward getters; coop and versus always
        // pass zero.
        int watchProgress = GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId);
        if (GameData.Instance.isLiveEventCoop() || GameData.Instance.isLiveEventVersus())
        {
            watchProgress = 0;
        }

        int coinsReward = resultsScreenRewardsProgressBar.getCoinsReward(watchProgress);
        GameData.Instance.addCoins(coinsReward, _liveEvent.eventType, true);

        int gemsReward = resultsScreenRewardsProgressBar.getGemsReward(watchProgress);
        GameData.Instance.addGems(gemsReward, _liveEvent.eventType, true);

        TokenCurrencyChest chestReward = resultsScreenRewardsProgressBar.getChestReward(watchProgress);
        if (chestReward != null)
        {
            // The chest is opened by its own panel; endGame then leaves the scene change to that
            // panel.
            chestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest> {chestReward};
            chestOpeningPanel.SendPurchaseAnalytics = false;
            chestOpeningPanel.gameObject.SetActive(true);
        }

        // Progress and finished state are written only while the event end timestamp is positive;
        // the save below always runs.
        if (GameData.Instance.getLiveEventEndTimestamp() > 0)
        {
            if (GameData.Instance.isLiveEventCoop())
            {
                // Stored progress only ever rises: coop keeps its highest wave count, versus its
                // highest score, standard events their highest gained-reward count.
                if (CoopEventController.Instance.GetWaveCount() > GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId))
                {
                    GameData.Instance.setLiveEventProgress(_liveEvent.tournamentId, CoopEventController.Instance.GetWaveCount());
                }

                GameData.Instance.setLiveEventFinished(_liveEvent.tournamentId);
            }
            else if (GameData.Instance.isLiveEventVersus())
            {
                if (VersusModeController.Instance.GetPlayerScore() > GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId))
                {
                    GameData.Instance.setLiveEventProgress(_liveEvent.tournamentId, VersusModeController.Instance.GetPlayerScore());
                }

                GameData.Instance.setLiveEventFinished(_liveEvent.tournamentId);
            }
            else
            {
                if (resultsScreenRewardsProgressBar.getNumberOfGainedRewards() > GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId))
                {
                    GameData.Instance.setLiveEventProgress(_liveEvent.tournamentId, resultsScreenRewardsProgressBar.getNumberOfGainedRewards());
                }

                // Finishing happens only once, on the first run that fills the bar; completing
                // every live event then also completes a trophy and cancels the event-end
                // notification.
                if (resultsScreenRewardsProgressBar.getProgress() >= 1f && !GameData.Instance.isLiveEventFinished(_liveEvent.tournamentId))
                {
                    GameData.Instance.setLiveEventFinished(_liveEvent.tournamentId);

                    if (LiveEventsController.Instance.wasAllLiveEventsFinished())
                    {
                        TrophiesManager.SetTrophyProgressToCompleted(GameData.Instance.getTrophies().FinishEveryLiveEvent);
                        PushNotificationsManager.Instance.CancelNotification(LocalPushNotificationIds.NOTIFY_EVENTS_END);
                    }
                }
            }

        }

        GameData.Instance.savePlayerData();
    }

    void sendEndEvent()
    {
        var gameData = GameData.Instance;

        var liveEvent = gameData.getSessionLiveEvent();
        // Zero when no FPS counter is present.
        int fps = AFPSCounter.Instance ? AFPSCounter.Instance.CountFPSMedian() : 0;

        GameObject player = LevelController.Instance.player;
        GameData.Instance.SetPlayerHealthAtTheEndOfMission(player.GetComponent<HealthHandler>().getHealthPercentage());

        int finishedStagesCount = 0;
        // Counts the HORDE events already finished, for the finishedStages value.
        var liveEvents = LiveEventsController.Instance.getEvents(true);
        for (int i = 0; i < liveEvents.Count; i++)
        {
            if (liveEvents[i].eventType == "HORDE" && GameData.Instance.isLiveEventFinished(liveEvents[i].tournamentId))
            {
                finishedStagesCount++;
            }
        }

        SWRVE.EventBuilder evenBuilder = new SWRVE.EventBuilder();
        evenBuilder.AddParam("playerLevel", gameData.getPlayerLevel());
        evenBuilder.AddParam("playerClass", (EPlayerClassType)gameData.GetPioneerClassEquipped());
        // Reads three active-skill slots by index, so the list must hold at least three entries.
        evenBuilder.AddParam("skillNr1Name", gameData.getActiveSkills()[0]);
        evenBuilder.AddParam("skillNr1Used", gameData.getItemUsed(0));
        evenBuilder.AddParam("skillNr2Name", gameData.getActiveSkills()[1]);
        evenBuilder.AddParam("skillNr2Used", gameData.getItemUsed(1));
        evenBuilder.AddParam("skillNr3Name", gameData.getActiveSkills()[2]);
        evenBuilder.AddParam("skillNr3Used", gameData.getItemUsed(2));
        evenBuilder.AddParam("fps", fps);
        evenBuilder.AddParam("lowestHp", gameData.getLowestHealthPercentage());
        evenBuilder.AddParam("finalHp", gameData.GetPlayerHealthPercentage());
        evenBuilder.AddParam("enemiesKilled", gameData.getSessionKillCount());
        evenBuilder.AddParam("enemiesSpawned", gameData.GetSessionEnemySpawnCount());
        evenBuilder.AddParam("weaponName", gameData.getActiveWeapon().name);
        evenBuilder.AddParam("attackButtonUse", gameData.getAttackButtonUse());
        evenBuilder.AddParam("cost", liveEvent.entranceFeeCost);
        evenBuilder.AddParam("costCurrency", liveEvent.entranceFeeCurrency);
        evenBuilder.AddParam("time", gameData.getSessionLength());
        // The highest completed level and the event level are sent one-based.
        evenBuilder.AddParam("topMission", gameData.getHighestCompletedLevel() + 1);
        evenBuilder.AddParam("name", liveEvent.eventType + " LEVEL " + (liveEvent.eventLevel + 1));
        evenBuilder.AddParam("finishedStages", finishedStagesCount);
        evenBuilder.AddParam("totalStageWaves", liveEvent.rewards.Count);
        // Coop reports its controller's wave count; every other mode reports the bar's
        // gained-reward count.
        if (CoopEventController.Instance)
        {
            evenBuilder.AddParam("finishedStageWaves", CoopEventController.Instance.GetWaveCount());
        }
        else
        {
            evenBuilder.AddParam("finishedStageWaves", resultsScreenRewardsProgressBar.getNumberOfGainedRewards());
        }
        evenBuilder.AddParam("weaponRequirement", string.Format("{0} {1}", liveEvent.requiredWeaponName, liveEvent.requiredWeaponLevel));
        evenBuilder.AddParam("rankPoints", _rankPointsEarned);
        evenBuilder.AddParam("league", gameData.getTournamentLeagueIndex(liveEvent.eventType, liveEvent.eventLevel) + 1);

        if (GameData.Instance.isLiveEventVersus())
        {
            evenBuilder.AddParam("versusPlayerPosition", VersusModeController.Instance.getPlayerPosition());
            evenBuilder.AddParam("versusPlayerScore", VersusModeController.Instance.GetPlayerScore());
            evenBuilder.AddParam("versusPlayerDeaths", VersusModeController.Instance.getPlayerDeathCount());
        }

        SWRVE.SendEvent("liveEvent.end", evenBuilder);
        SWRVE.SendUserAttributes(false);

        VGAppsFlyer.AppsFlyerIntegration.TrackEvent("gameplay_online", null);
    }


    void endGame(string sceneToLoad)
    {
        // Emptying the list before deactivating means OnDisable restores nothing, so the objects
        // stay hidden while the scene changes.
        objectsToHide.Clear();
        gameObject.SetActive(false);

        // Rewards are claimed before analytics, so the event reflects the saved state, and before
        // cleanup, which may clear what they read.
        claimRewards();
        sendEndEvent();
        LevelInfo.Instance.cleanup();
        
        // If claiming opened a chest, the chest panel loads the scene once it closes; otherwise
        // the transition starts now.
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
        leaderboardsPopup.gameObject.SetActive(true);

        transform.localScale = Vector3.one;
        // Pops the whole screen in from 2.5 times size over a quarter second, ignoring the time
        // scale.
        iTween.ScaleFrom(gameObject, iTween.Hash("easeType", iTween.EaseType.spring, "scale", new Vector3(2.5f, 2.5f, 2.5f), "time", 0.25f, "islocal", true, "movetopath", false, "ignoretimescale", true));
    }

    void showRankUpPopup(System.Action onContinueAction)
    {
        resultsPanel.SetActive(false);
        // The results panel is hidden and the game resumed before the popup appears.
        resumeGame();

        if (GameData.Instance.isLiveEventVersus() || GameData.Instance.isLiveEventCoop())
        {
            // The popup may change scene itself only for standard events; for versus and coop it
            // may not.
            rankPointsHandler.RankUpPopup.GetComponent<RankUpRewardPanel>().canChangeScene = false;
        }
        else
        {
            rankPointsHandler.RankUpPopup.GetComponent<RankUpRewardPanel>().canChangeScene = true;
        }

        rankPointsHandler.RankUpPopup.GetComponent<RankUpRewardPanel>().Show();
        // The continue callback is set after Show, so it is in place before the player can
        // continue.
        rankPointsHandler.RankUpPopup.GetComponent<RankUpRewardPanel>().OnContinue = onContinueAction;
    }

    //
    // CALLBACKS
    //

    public void backToMenu()
    {
        // Marking the game ended blocks further showResults calls; the method passes itself as the
        // popup's continuation, so it runs again once the popup is dismissed.
        _gameEnded = true;

        if (GameData.Instance.shouldShowRankUpPopup())
        {
            showRankUpPopup(backToMenu);
        }
        else
        {
            endGame("MainMenu");
        }
    }

    public void repeatMission()
    {
        // Same pattern as backToMenu, but the scene reloaded at the end is the game scene.
        _gameEnded = true;

        if (GameData.Instance.shouldShowRankUpPopup())
        {
            showRankUpPopup(repeatMission);
        }
        else
        {
            endGame("Game");
        }
    }

    public void continueClicked()
    {
        // Does not end the game: the leaderboard popup opens, either straight away or once the
        // rank-up popup is dismissed.
        if (GameData.Instance.shouldShowRankUpPopup())
        {
            showRankUpPopup(showLeaderboardPopup);
        }
        else
        {
            showLeaderboardPopup();
        }

        resultsPanel.SetActive(false);
    }

    private void UpdateVersusScore(bool success)
    {
        int eventid = GameData.Instance.getSessionLiveEvent().tournamentId;
        int newBestScore = VersusModeController.Instance.GetPlayerScore();
        // Versus keeps its best score in the best-time slot, read back as an integer.
        int bestScoreOldValue = (int)GameData.Instance.getLiveEventBestTime(eventid);
        bool newBestScoreIs = false;

        if (success)
        {
            if (newBestScore > bestScoreOldValue)
                newBestScoreIs = true;
        }

        if (newBestScoreIs)
        {
            // A new best is saved only when it is positive, but it is shown either way.
            if (newBestScore > 0)
                GameData.Instance.setLiveEventBestTime(newBestScore, eventid);
            
            bestScoreOldValue = newBestScore;
            bestScoreContainer.SetActive(true);
        }

        // Versus hides the current-score row and shows the per-player board.
        currentScoreContainer.SetActive(false);
        versusScoreContainer.gameObject.SetActive(true);

        if (!success && bestScoreOldValue <= 0)
        {
            bestScoreContainer.SetActive(false);
        }
        else
        {
            bestScore.text = bestScoreOldValue.ToString();
        }

        var scores = VersusModeController.Instance.GetScores();
        var playerName = GameData.Instance.getPlayerName();
        foreach (var score in scores)
        {
            // The local player's row is found by matching the stored player name against each
            // score key.
            var isPlayer = score.Key == playerName;
            versusScoreContainer.setBoardScore(score.Key, score.Value.ToString(), score.Value, isPlayer);
        }

        bestScoreLabel.text = Localizer.text("YOUR_BEST_SCORE");
        resultScreenLabelText.text = Localizer.text("GAME_FINISHED");
    }
}
