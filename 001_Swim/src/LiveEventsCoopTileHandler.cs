/*
 * Drives a co-op live event tile. Slot 0 holds the local player and the other slots are filled by
 * a simulated matchmaking search. Pressing Play either opens the entrance fee popup or starts the
 * search. The search is a coroutine that reveals a bot in each loading slot after a random delay
 * and then launches the event with the collected ghosts. searchCoroutineHandler marks a search in
 * progress: a second Play press stops the search and resets the slots, and the timer update shows
 * the search button instead of the timer while it is set. Spawn positions for the 3D models are
 * gathered lazily from the enemies object once the loading indicator hides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DarkTonic.MasterAudio;


public class LiveEventsCoopTileHandler : LiveEventsTileHandler
{
    public GameObject[] namesObjects;
    public Text[] namesTexts;
    public Text[] classTexts;
    public GameObject[] loadingsObjects;

    public GameObject namesPanel;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Index 0 is skipped because that slot always shows the local player, whose name and class
        // are set just below.
        for (int i = 1; i < namesObjects.Length; i++)
        {          
            namesObjects[i].SetActive(false);
            namesTexts[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < loadingsObjects.Length; i++)
        {                        
            loadingsObjects[i].SetActive(false);
        }

        namesTexts[0].text = GameData.Instance.getPlayerName();
        classTexts[0].text = string.Format("{0} LVL {1}", Localizer.text(GameData.Instance.getSkills().PlayerClassSkills[GameData.Instance.GetPioneerClassEquipped()].NameStringId), GameData.Instance.getPlayerLevel());      

        // Top global scores are requested only when no player records have been loaded yet.
        if (_playerRecords == null)
        {
            StartCoroutine(RequestTopGlobalScores(0.1f));
        }
    }

    protected override void SetUpTileComponents(bool DoNotCheckLiveEventsCompletionStatus = false)
    {
        LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.CustomEventBackgroundsHandler;
        base.SetUpTileComponents();
        TypeTitleText.text = Localizer.text("COOP_TITLE");
    }

    public override string GetTittle(int eventLevel)
    {
        return Localizer.text("COOP_TITLE");
    }    

    protected override void SetupChest()
    {
        
    }

    protected override void SetUpUnlockRequirements()
    {
        base.SetUpUnlockRequirements();
    }

    protected override void UpdatePlayButtonActivityAndTexts(bool isActive)
    {
        // When the requirements are not met, the button is greyed out and made non-interactable.
        // The label shown depends on whether the event charges an entrance fee.
        if (!RequirementsWasMet)
        {
            if (_liveEvent.entranceFeeCost > 0)
            {
                PlayButtonTexts[0].gameObject.SetActive(false);
                PlayButtonTexts[1].gameObject.SetActive(true);
            }
            else
            {
                PlayButtonTexts[0].gameObject.SetActive(true);
                PlayButtonTexts[1].gameObject.SetActive(false);
            }

            PlayButtonBackgroundColorImage.color = DisabledButtonBackgroundColor;
            PlayButtonTopColorImage.color = DisabledButtonForegroundColor;
            PlayButtonHandler.interactable = false;
            DisablealbeButtonHandler.SetState(false);
            
        }
        else
        {
            base.UpdatePlayButtonActivityAndTexts(isActive);
        }
    }

    public override float GetProgress()
    {
        return GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId);
    }

    protected override void ShowRewards()
    {
        RewardProgressBarHandler.gameObject.SetActive(true);
        RewardProgressBarHandler.clearRewards();

        int index = 0;
        foreach (LiveEventReward reward in _liveEvent.rewards)
        {
            // A chest object is attached only for rewards whose chest name is not empty. The -1
            // passed here means no rank-point value is given to the bar; rank points are written
            // to separate text fields instead.
            RewardProgressBarHandler.addReward(reward.rewardType, reward.amount, reward.chestName == string.Empty ? null : RewardChest, -1);
            // The rank-point list may be shorter than the reward list, so the index is clamped to
            // the last entry. RewardRankPoints must have at least as many entries as there are
            // rewards.
            RewardRankPoints[index].text = "+" + _liveEvent.rankPointsRewards[Mathf.Min(index, _liveEvent.rankPointsRewards.Count - 1)];
            index++;
        }

        RewardProgressBarHandler.setProgress(GetProgress());
    }
       
    public override void ClickPlay()
    {
        if (RankUpRewardPanel.isShown)
        {
            return;
        }

        // If another tile is already searching, the press is passed to that tile, which cancels
        // its search, so only one search runs at a time.
        if (searchingTile != null && searchingTile != this)
        {
            searchingTile.ClickPlay();
            return;
        }

        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);

        if (_liveEvent.entranceFeeCost > 0)
        {
            LiveEventsPanelHandlerReference.EntranceFeePopup.gameObject.SetActive(true);
            LiveEventsPanelHandlerReference.EntranceFeePopup.Setup(_liveEvent, this);
        }
        else
        {
            // A running search coroutine means this press is a cancel. The search is stopped, the
            // input block and the back-button override are removed, and all collected ghosts are
            // dropped.
            if (searchCoroutineHandler != null)
            {
                StopCoroutine(searchCoroutineHandler);
                searchCoroutineHandler = null;

                if (playersSpawed != null)
                {
                    // Starts at 1 so the local player's model in slot 0 survives the cancel.
                    for (int i = 1; i < playersSpawed.Length; i++)
                    {
                        Destroy(playersSpawed[i]);
                        playersSpawed[i] = null;

                    }
                }

                for (int i = 0; i < loadingsObjects.Length; i++)
                {
                    loadingsObjects[i].SetActive(false);
                }


                for (int i = 1; i < namesObjects.Length; i++)
                {
                    namesObjects[i].SetActive(false);
                }

                BlockInputManager.Instance.blockInputObject.SetActive(false);
                playerGhosts.Clear();
                OnSearchingStateChange(false);
                GameData.Instance.setAndroidBackButtonAction(null);
            }
            else
            {
                // While a search runs, the Android back button calls ClickPlay again, which
                // cancels the search.
                GameData.Instance.setAndroidBackButtonAction(ClickPlay);
                BlockInputManager.Instance.blockInputObject.SetActive(true);
                // When a leaderboards panel exists, the search only waits and then plays, without
                // revealing players in slots.
                if (leaderboardsPanel != null)
                {
                    StartQuckSearch();
                }
                else
                {
                    StartSearch();
                }
            }
        }
    }



    private void StartSearch()
    {
        for (int i = 0; i < loadingsObjects.Length; i++)
        {
            loadingsObjects[i].SetActive(true);
        }

        for (int i = 1; i < namesObjects.Length; i++)
        {
            namesObjects[i].SetActive(true);
            classTexts[i].text = Localizer.text("SEARCHING_FOR_PLAYERS");
        }

        searchCoroutineHandler = StartCoroutine(SimulateFakeSearch());
        OnSearchingStateChange(true);
        SetSearchButton();
    }

    private void StartQuckSearch()
    {
        searchCoroutineHandler = StartCoroutine(SimulateQuickFakeSearch());
        OnSearchingStateChange(true);
        SetSearchButton();
    }

    IEnumerator SimulateQuickFakeSearch()
    {
        // Waits 1.5 to 4 seconds before launching, so it feels like a search.
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 4f));
        PlayLiveEvent();
    }

    IEnumerator SimulateFakeSearch()
    {
        // Each loading slot is revealed in turn after a 0.5 to 2 second wait, so a full search
        // takes the sum of those delays before the event starts.
        for (int i = 0; i < loadingsObjects.Length; i++)
        {
            float randomTime = UnityEngine.Random.Range(0.5f, 2f);
            yield return new WaitForSeconds(randomTime);
            ShowFakePlayer(i);
        }
        PlayLiveEvent();
    }

    public override void PlayLiveEvent()
    {
        // If the search ended before every slot had a ghost, profiles are built for the empty
        // places with new bot data, so the event always gets bot data for the missing slots.
        if (playerGhosts.Count < loadingsObjects.Length)
        {
            int emptyPlaceAmount = loadingsObjects.Length - playerGhosts.Count;

            for (int i = 0; i < emptyPlaceAmount; i++)
            {
                SetGhostProfile(i, new MenuAIBotData(), 0);
            }
        }

        LiveEventsController.Instance.playLiveEvent(_liveEvent, playerGhosts);
    }

    private void ShowFakePlayer(int index)
    {
        MenuAIBotData data = new MenuAIBotData();
        SetGhostProfile(index, data, 0);
        // UI arrays are offset by one from the bot index because entry 0 belongs to the local
        // player. loadingsObjects has no such offset.
        classTexts[index + 1].text = string.Format("{0} LVL {1}", Localizer.text(GameData.Instance.getSkills().PlayerClassSkills[data.botClassType].NameStringId), data.botLevel);        
        namesTexts[index + 1].gameObject.SetActive(true);
        namesTexts[index + 1].text = data.botName;       
        loadingsObjects[index].SetActive(false);

        StartCoroutine(SpawnPlayer((EPlayerClassType)data.botClassType, index + 1, 0));
    }

    protected override void UpdateTimerAndPlayButtonActivity()
    {
        // During a search the normal timer update is skipped so that it does not overwrite the
        // search button state.
        if (searchCoroutineHandler == null)
        {
            base.UpdateTimerAndPlayButtonActivity();
        }
        else
        {
            SetSearchButton();
        }

    }

    protected override void HideLoadingIndicator()
    {
        base.HideLoadingIndicator();
        // Positions are collected only once, on the first call. If EnemiesObject is missing they
        // stay null and no model is spawned.
        if (playersSpawnPositions == null)
        {
            GetPlayersSpawnPositions();
        }

        if (playersSpawnPositions != null)
        {
            // Spawns the local player's model at slot 0, using the class its equipped pioneer
            // skill is limited to.
            StartCoroutine(SpawnPlayer(GameData.Instance.getSkills().PlayerClassSkills[GameData.Instance.GetPioneerClassEquipped()].LimitedToClass, 0, 0));
        }
    }

    void GetPlayersSpawnPositions()
    {
        if (EnemiesObject == null)
        {
            return;
        }

        // Each mesh renderer under the enemies object marks one spawn slot. The spawned-model
        // array is sized to match, so slot indices line up between the two arrays.
        MeshRenderer[] renderers = EnemiesObject.GetComponentsInChildren<MeshRenderer>();

        playersSpawnPositions = new Transform[renderers.Length];
        playersSpawed = new GameObject[renderers.Length];

        for (int i = 0; i < renderers.Length; i++)
        {
            playersSpawnPositions[i] = renderers[i].transform;
        }
    }

    protected override void ActivateLeaderboards()
    {
        base.ActivateLeaderboards();
        // Hides the names panel while the leaderboards are shown.
        namesPanel.SetActive(false);
    }
}
