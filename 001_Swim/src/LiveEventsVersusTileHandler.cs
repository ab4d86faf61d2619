/*
 * Drives the versus event tile, which runs a simulated matchmaking search before the event starts.
 * Slot 0 of the name and class arrays is the local player. Each later slot is an opponent and
 * pairs with loadingsObjects at one index lower. Pressing play starts one of two searches: a quick
 * search that waits and then plays, or a slot-by-slot search that reveals a generated bot in each
 * slot. Pressing play again while searchCoroutineHandler is set cancels the search. Starting the
 * event calls SetGhostProfile for as many new bots as playerGhosts falls short of the loading
 * slots, using the teams listed in ghostTeams.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class LiveEventsVersusTileHandler : LiveEventsTileHandler
{
    public GameObject[] namesObjects;
    public Text[] namesTexts;
    public Text[] classTexts;
    public GameObject[] loadingsObjects;

    public GameObject namesPanel;
    
    /// <summary>
    /// Holds team numbers for opponent slots, indexed by opponent position. ShowFakePlayer and
    /// PlayLiveEvent both read it by that index, so there can be at most four loading slots.
    /// </summary>
    private int[] ghostTeams = new int[] { 4,5,9,10 };

    protected override void OnEnable()
    {
        base.OnEnable();
        // Index 0 is the local player and stays visible; only the opponent slots are hidden until
        // a search fills them.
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
        // Shows the localized name of the equipped class followed by "LVL" and the player level,
        // for example "<class> LVL 12".
        classTexts[0].text = string.Format("{0} LVL {1}", Localizer.text(GameData.Instance.getSkills().PlayerClassSkills[GameData.Instance.GetPioneerClassEquipped()].NameStringId), GameData.Instance.getPlayerLevel());

        // Scores are requested only while _playerRecords is null, with a 0.1 second delay passed
        // in.
        if (_playerRecords == null)
        {
            StartCoroutine(RequestTopGlobalScores(.1f));
        }
    }

    protected override void SetUpTileComponents(bool DoNotCheckLiveEventsCompletionStatus = false)
    {
        // This is assigned before the base setup runs. The parameter is ignored, and false is
        // always passed on.
        LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.CustomEventBackgroundsHandler;
        base.SetUpTileComponents(false);
        TypeTitleText.text = GetTittle(0);
    }
    public override string GetTittle(int eventLevel)
    {
        return Localizer.text("VERSUS_TITLE");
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
        // With requirements unmet, the button is greyed out and made non-interactive. Text 1 is
        // shown for a paid event and text 0 for a free one.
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
    protected override void ShowRewards()
    {
        RewardProgressBarHandler.gameObject.SetActive(true);
        RewardProgressBarHandler.clearRewards();
        int i = 0;

        foreach (var item in _liveEvent.rewards)
        {
            // Only rewards with a non-empty chestName get the chest icon.
            RewardProgressBarHandler.addReward(item.rewardType, item.amount, item.chestName == string.Empty ? null : RewardChest, -1);
            // Labels use the reward's own index, so they need at least as many entries as
            // rewards. Rank points are clamped to the last entry, as in the info panel.
            RewardRankPoints[i].text = "+" + _liveEvent.rankPointsRewards[Mathf.Min(i, _liveEvent.rankPointsRewards.Count - 1)];
            i++;
        }

        RewardProgressBarHandler.setProgress(GetProgress());
    }
    public override void ClickPlay()
    {
        // Clicks are ignored while the rank-up reward panel is open.
        if (RankUpRewardPanel.isShown)
        {
            return;
        }

        // While another tile is searching, the click is passed to that tile instead of acting
        // here.
        if (searchingTile != null && searchingTile != this)
        {
            searchingTile.ClickPlay();
            return;
        }

        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);

        // Paid events go through the entrance fee popup, which receives this tile, and no search
        // starts here.
        if (_liveEvent.entranceFeeCost > 0)
        {
            LiveEventsPanelHandlerReference.EntranceFeePopup.gameObject.SetActive(true);
            LiveEventsPanelHandlerReference.EntranceFeePopup.Setup(_liveEvent, this);
        }
        else
        {
            // A running search turns this click into a cancel. Spawned opponent models are
            // destroyed from index 1, which keeps the player's own model at 0. Loaders and name
            // slots are hidden, input is unblocked and the gathered ghosts are dropped.
            if (searchCoroutineHandler != null)
            {
                StopCoroutine(searchCoroutineHandler);
                searchCoroutineHandler = null;

                if (playersSpawed != null)
                {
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
                // While searching, the Android back button calls ClickPlay, so back cancels the
                // search. Input blocking is switched on here, and the cancel branch above switches
                // it off.
                GameData.Instance.setAndroidBackButtonAction(ClickPlay);
                BlockInputManager.Instance.blockInputObject.SetActive(true);

                // With a leaderboards panel present, the quick search is used, which reveals no
                // opponent slots.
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

    private void StartQuckSearch()
    {
        // Storing the coroutine handle is what marks the tile as searching for ClickPlay and
        // UpdateTimerAndPlayButtonActivity.
        searchCoroutineHandler = StartCoroutine(SimulateQuickFakeSearch());
        OnSearchingStateChange(true);
        SetSearchButton();
    }

    IEnumerator SimulateQuickFakeSearch()
    {
        // Waits a random 1.5 to 4 seconds and then starts the event, leaving PlayLiveEvent to
        // generate every bot.
        yield return new WaitForSeconds(Random.Range(1.5f, 4f));
        PlayLiveEvent();
    }

    void StartSearch()
    {
        OnSearchingStateChange(true);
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
        SetSearchButton();
    }
    
    IEnumerator SimulateFakeSearch()
    {
        // Reveals one opponent per loading slot, each after 0.5 to 2 seconds. With three slots,
        // the search takes between 1.5 and 6 seconds before the event starts.
        for (int i = 0; i < loadingsObjects.Length; i++)
        {
            float randomTime = Random.Range(.5f, 2f);
            yield return new WaitForSeconds(randomTime);
           
            ShowFakePlayer(i);
        }

        PlayLiveEvent();
    }

    public override void PlayLiveEvent()
    {
        // Tops up opponents only when fewer ghosts were gathered than there are slots, as after a
        // quick search. Slot indices restart at 0: with three slots and no ghosts, i runs from 0
        // to 2 with teams 4, 5 and 9.
        if (playerGhosts.Count < loadingsObjects.Length)
        {
            int ghostsRemaining = loadingsObjects.Length - playerGhosts.Count;
            for (int i = 0; i < ghostsRemaining; i++)
            {
                SetGhostProfile(i, new MenuAIBotData(), ghostTeams[i]);
            }            
        }

        LiveEventsController.Instance.playLiveEvent(_liveEvent, playerGhosts);
    }

    void ShowFakePlayer(int index)
    {
        // A fresh bot supplies the class, level and name shown in this slot, and the model spawned
        // for it.
        var botData = new MenuAIBotData();

        SetGhostProfile(index, botData, ghostTeams[index]);

        // The name and class arrays are offset by one because slot 0 holds the local player, while
        // loadingsObjects and ghostTeams are indexed by opponent. For example, opponent 0 fills
        // name slot 1 and clears loader 0.
        classTexts[index + 1].text = string.Format("{0} LVL {1}", Localizer.text(GameData.Instance.getSkills().PlayerClassSkills[botData.botClassType].NameStringId), botData.botLevel);
        namesTexts[index + 1].gameObject.SetActive(true);
        namesTexts[index + 1].text = botData.botName;
        loadingsObjects[index].SetActive(false);

        // A model is spawned only once spawn positions have been found. It goes to position index
        // + 1 with the slot's team.
        if(playersSpawnPositions != null)
        {
            StartCoroutine(SpawnPlayer((EPlayerClassType)botData.botClassType, index + 1, ghostTeams[index]));
        }
    }

    protected override void UpdateTimerAndPlayButtonActivity()
    {
        // While a search runs, the base timer and button update is replaced by the search button
        // state.
        if (searchCoroutineHandler == null)
            base.UpdateTimerAndPlayButtonActivity();
        else
        {
            SetSearchButton();
        }
    }

    protected override void HideLoadingIndicator()
    {
        base.HideLoadingIndicator();
        // Spawn positions are looked up lazily, the first time this runs with EnemiesObject set.
        if (playersSpawnPositions == null)
        {
            GetPlayersSpawnPositions();
        }

        if (playersSpawnPositions != null)
        {
            // The local player's model uses the equipped class, spawn position 0 and team 0.
            StartCoroutine(SpawnPlayer(GameData.Instance.getSkills().PlayerClassSkills[GameData.Instance.GetPioneerClassEquipped()].LimitedToClass, 0, 0));
        }
    }
    private void GetPlayersSpawnPositions()
    {
        // Without EnemiesObject both arrays stay null, so no models spawn and the next call tries
        // again.
        if(EnemiesObject == null)
        {
            return;
        }

        // Each MeshRenderer under EnemiesObject marks one spawn position, in the order returned.
        // playersSpawed gets one slot per position.
        var meshRendererArray = EnemiesObject.GetComponentsInChildren<MeshRenderer>();
        playersSpawnPositions = new Transform[meshRendererArray.Length];
        playersSpawed = new GameObject[meshRendererArray.Length];

        for (int i = 0; i < meshRendererArray.Length; i++)
        {
            playersSpawnPositions[i] = meshRendererArray[i].transform;
        }
    }
    
    protected override void ActivateLeaderboards()
    {
        base.ActivateLeaderboards();
        // The opponent names panel is hidden while leaderboards are active.
        namesPanel.SetActive(false);
    }
}
