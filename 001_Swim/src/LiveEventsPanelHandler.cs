/*
 * Builds the live events screen. On enable it switches off the background cameras and runs
 * Generate, which polls the live events controller once a second until tournament data is in, then
 * groups events by group number and lays out one multi-event tile per group. When no new
 * tournament message has arrived, or a tournament has ended, a second coroutine waits for results.
 * That coroutine throttles SWIM message requests, and after 900 seconds it turns saved last
 * results into fake end messages and regenerates. OnDisable tears down the tiles, the info panel,
 * the entrance popup and every coroutine.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class LiveEventsPanelHandler : MonoBehaviour
{

   public Canvas MainCanvas;

   public LiveEventChestSwitchHandler ChestsSwitcherHandler;

   public GameObject tileContainer;
   public MultiLiveEventsTileHandler liveEventsTilePrefab;
   public LiveEventsEntrancePopupHandler EntranceFeePopup;

   public GameObject LoadingImage;
   public GameObject WaitingForRewardsPanel;
   public RankPointsHandler rankPointsHandler;

   /// <summary>
   /// Null until Generate builds tiles, and null again after DestroyTiles; OnSearchStateChange does
   /// nothing while it is null.
   /// </summary>
   private System.Collections.Generic.List<MultiLiveEventsTileHandler> _tiles;

   [Header("Horde Visual Elements")]
   public LiveEventHordeEnvironmentPrefabConfig[] LiveEventHordeEnvironments;
   public string[] LiveEventHordeEnemiesForLevelPrefabPath;

   [Header("BossFight Visual Elements")]
   public LiveEventHordeEnvironmentPrefabConfig[] LiveEventBossFightEnvironments;
   public string[] LiveEventBossFightEnemiesForLevelPrefabPath;

   [Header("Custom Events Visual Elements")]
   public LiveEventHordeEnvironmentPrefabConfig[] LiveEventCustomEnvironments;
   public string[] LiveEventCustomEnemiesForLevelPrefabPath;

   [Header("Other Settings")]
   public Sprite CoinsCurrencySprite;
   public Sprite GemsCurrencySprite;

   [HideInInspector]
   public LiveEventsInfoPanelHandler CurrentInfoPanel;

   public LiveEventsAllBackgroundsHandler HordeBackgroundsHandler;
   public LiveEventsAllBackgroundsHandler BossFightsBackgroundsHandler;
   public LiveEventsAllBackgroundsHandler CustomEventBackgroundsHandler;


   private CoopEventLevelConfig coopConfig;

   /// <summary>
   /// Handle of the running Generate, so ReGenerate can stop it; each exit path of Generate nulls
   /// it.
   /// </summary>
   Coroutine generateCoroutineHandler;

   private bool initialized;

   /// <summary>
   /// -1 means this panel has not yet requested SWIM messages.
   /// </summary>
   private long LastSwimCheck = -1;

   System.Collections.IEnumerator Generate()
   {
      // Old tiles are destroyed up front, so the screen stays empty while loading.
      if (_tiles != null)
      {
         DestroyTiles();
      }

      bool Generated = false;
      float timePassed = 0.0f;
      while(!Generated)
      {
         //If Tournaments endpoint returned data
         if (LiveEventsController.Instance.isRequestTournamentsCompleted())
         {
            WaitingForRewardsPanel.SetActive(false);

            // The data is in but no new tournament message has arrived, so the waiting panel is
            // shown instead of tiles and control passes to the results checker.
            if (!GameData.Instance.hasNewTournamentMessageArrived())
            {
               WaitingForRewardsPanel.SetActive(true);
               LoadingImage.SetActive(false);
               generateCoroutineHandler = null;
               Generated = true;
               // The checker starts one frame later, after this coroutine has cleared its handle.
               yield return null;
               StartCheckingForRewardsAvailability();
               yield break;
            }

            //Get Event Configurations
            System.Collections.Generic.List<LiveEvent> events = LiveEventsController.Instance.getEvents(true);
            if (events.Count > 0)
            {
               //Map Group -> tournaments
               System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LiveEvent>> eventsDictionary = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LiveEvent>>();
               // Example: events in groups 2, 1 and 2 give {2: [a, c], 1: [b]}. Sorted keys [1, 2]
               // put group 1 in tile 0 and group 2 in tile 1, and each group keeps its events in
               // their original order.
               for (int i = 0; i < events.Count; i++)
               {
                  if (!eventsDictionary.ContainsKey(events[i].group))
                  {
                     eventsDictionary.Add(events[i].group, new System.Collections.Generic.List<LiveEvent>());
                  }

                  eventsDictionary[events[i].group].Add(events[i]);
               }

               //sort
               System.Collections.Generic.List<int> keyList = new System.Collections.Generic.List<int>(eventsDictionary.Keys);
               keyList.Sort();

               _tiles = new System.Collections.Generic.List<MultiLiveEventsTileHandler>();

               for (int i = 0; i < keyList.Count; i++)
               {
                  CreateMultiTile(eventsDictionary, keyList, i);
               }

               LoadingImage.SetActive(false);


               // A saved end time above 0 means a tournament has ended, so the checker also runs
               // while tiles are on screen.
               if (GameData.Instance.getLastTournamentEndTimestamp() > 0)
               {
                  if (GameData.Instance.hasNewTournamentMessageArrived())
                  {
                     WaitingForRewardsPanel.SetActive(false);
                     LoadingImage.SetActive(false);
                  }

                  generateCoroutineHandler = null;
                  StartCheckingForRewardsAvailability();
               }

               Generated = true;
               generateCoroutineHandler = null;
               yield break;
            }
         }

         //timeout... retry
         timePassed++;
         // timePassed counts loop passes of about one second each; the 16th pass without events
         // forces a new request and restarts.
         if(timePassed > 15) //We wait for a maximum of 15 seconds
         {
            LiveEventsController.Instance.forceRequestTournaments();

            // Nulled before ReGenerate so that ReGenerate does not stop this coroutine, which ends
            // here anyway.
            generateCoroutineHandler = null;
            ReGenerate();
            yield break;
         }

         LoadingImage.SetActive(true);

         yield return CoroutineUtils.General.WaitFor1000Ms;
      }

      generateCoroutineHandler = null;
   }

   private void CreateMultiTile(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<LiveEvent>> eventsDictionary, System.Collections.Generic.List<int> keyList, int i)
   {
      MultiLiveEventsTileHandler eventTile = Instantiate(liveEventsTilePrefab, tileContainer.transform);
      eventTile.SetEvents(eventsDictionary[keyList[i]], this, i);

      // Tiles are placed left to right, 450 units apart by index: 0, 450, 900 and so on.
      eventTile.GetComponent<RectTransform>().anchoredPosition = new Vector3(i * 450f, 0f, 0f);

      _tiles.Add(eventTile);
   }

   public void ReGenerate()
   {
      // Through this method only one Generate runs; the old one is stopped before the new one
      // starts.
      if(generateCoroutineHandler != null)
      {
         StopCoroutine(generateCoroutineHandler);
      }

      System.Collections.Generic.List<LiveEvent> events = LiveEventsController.Instance.getEvents(true);
      // With nothing cached, a fresh request is made, and Generate then polls until it completes.
      if (events.Count == 0)
      {
         LiveEventsController.Instance.requestTournaments(0);
      }

      generateCoroutineHandler = StartCoroutine(Generate());
   }

   void OnEnable()
   {
      // OnDisable stopped all coroutines, so any old handle is stale.
      generateCoroutineHandler = null;
      InitializeData();
   }


   void InitializeData()
   {
      // SET ALL THE BACKGROUND OPTIONS OFF

      for (int b = 0; b < this.HordeBackgroundsHandler.Backgrounds.Length; b++)
      {
         // Every background's NoLeaderboardsCameraObject, in all three handlers, is switched off
         // before any tiles are built.
         this.HordeBackgroundsHandler.Backgrounds[b].NoLeaderboardsCameraObject.active = false;
      }

      for (int b = 0; b < this.BossFightsBackgroundsHandler.Backgrounds.Length; b++)
      {
         this.BossFightsBackgroundsHandler.Backgrounds[b].NoLeaderboardsCameraObject.active = false;
      }

      for (int b = 0; b < this.CustomEventBackgroundsHandler.Backgrounds.Length; b++)
      {
         this.CustomEventBackgroundsHandler.Backgrounds[b].NoLeaderboardsCameraObject.active = false;
      }

      // END SET BACKGROUND OPTIONS OFF

      ReGenerate();
      SWRVE.SendEvent("menu.enterLiveEvent", null);
   }

   public void DestroyTiles()
   {
      if (_tiles != null)
      {
         for (int i = 0; i < _tiles.Count; i++)
         {
            if (_tiles[i] != null)
            {
               // Each tile gets HandleDestroy before its object is destroyed; destroyed tiles
               // compare equal to null and are skipped.
               _tiles[i].HandleDestroy();
               Destroy(_tiles[i].gameObject);
            }
         }
      }

      _tiles = null;
   }

   public void OnDisable()
   {
      DestroyTiles();
      if (CurrentInfoPanel != null)
      {
         Destroy(CurrentInfoPanel.gameObject);
      }

      EntranceFeePopup.gameObject.SetActive(false);

      // This also stops any results checker, since StartCheckingForRewardsAvailability keeps no
      // handle to it.
      StopAllCoroutines();
   }

   public void CheckIfWaitingForRewardsIsToBeDisplayed()
   {
      // Counts tiles already destroyed (Unity null) and tiles flagged for destruction; entries
      // without a LiveEventsTileHandler component lower the total instead.
      int emptyTiles = 0;
      int tilesToBeDestroyed = 0;
      int totalTilesMinusBackButton = _tiles.Count;

      for (int i = 0; i < _tiles.Count; i++)
      {
         if (_tiles[i] == null)
         {
            emptyTiles++;
            continue;
         }
         if (_tiles[i].GetComponent<LiveEventsTileHandler>())
         {
            if (_tiles[i].GetComponent<LiveEventsTileHandler>().GetIsToBeDestroyed())
            {
               tilesToBeDestroyed++;
            }
         }
         else
         {
            totalTilesMinusBackButton--;
         }
      }


      // Example: 3 tiles, with 2 destroyed and the last one flagged, gives 2 == 3 - 1 with 1
      // flagged, so the last event is ending.
      if (emptyTiles == totalTilesMinusBackButton - 1 && tilesToBeDestroyed == 1) //1 to account the back button
      {
         //Let the user know that results may not be ready
         if (GameData.Instance.getLastTournamentEndTimestamp() > 0)
         {
            //Show waiting for rewards panel
            WaitingForRewardsPanel.SetActive(true);
            LoadingImage.SetActive(false);
            StartCheckingForRewardsAvailability();
         }
         else
         {
            // Shows the loading image and then restarts Generate to fetch fresh events.
            LoadingImage.SetActive(true);
            WaitingForRewardsPanel.SetActive(false);
            //Let the world know we don't have active tournaments at this time
            LiveEventsController.Instance.requestTournaments(0);

            //Re-Request Events From Server
            generateCoroutineHandler = StartCoroutine(Generate());
         }
      }
   }

   public void GetEventsData()
   {
      generateCoroutineHandler = StartCoroutine(Generate());
   }

   /// <summary>
   /// Runs once a second until a new tournament message arrives or saved results are turned into
   /// end messages; each of those paths regenerates the screen and ends the loop.
   /// </summary>
   System.Collections.IEnumerator CheckingForResultsAvailability()
   {
      while (true)
      {
         //Check if new Result has arrived
         if (GameData.Instance.hasNewTournamentMessageArrived())
         {
            WaitingForRewardsPanel.SetActive(false);
            // Setting -1 clears the saved end time, so Generate no longer starts a checker for it.
            GameData.Instance.setLastTournamentEndTimestamp(-1);
            GameData.Instance.savePlayerData();
            ReGenerate();
            yield break;
         }
         else //No new Result... Check if we waited long enough
         {
            const int TournamentResultsWaitTimeInSeconds = 900;
            long NowSeconds = Utils.getSystemTimestamp();

            //SWIM Check first
            const int swimCheckTimeOut = 30; //Check for new update at max every x seconds...
            // SWIM messages are requested at most once every 30 seconds, and the first pass always
            // requests.
            if(LastSwimCheck == -1 || (NowSeconds - LastSwimCheck) > swimCheckTimeOut)
            {
               SWIMManager.RequestGetMessages();

               LastSwimCheck = NowSeconds;
            }

            // Time elapsed since the saved tournament end; for example, an end of 1000 and a now
            // of 1900 give 900, which triggers the fallback.
            long timestamp = NowSeconds - GameData.Instance.getLastTournamentEndTimestamp();
            if(timestamp >= TournamentResultsWaitTimeInSeconds)
            {
               //Last check... If we completed a tournament.. there is a last tournament results saved
               //With unavailable results
               System.Collections.Generic.List<PlayerData.LastTournamentResult> lastResults = GameData.Instance.getLastLiveEventTournamentsResults();
               // With no saved results, the checker keeps waiting and checks again each second.
               if (lastResults.Count > 0)
               {

                  bool AddFakeResult = false;
                  bool AddFakeResultDueRealTournament = false;

                  for (int i = 0; i < lastResults.Count; i++)
                  {
                     // Only results with a position above -1 become messages; the name carries the
                     // loop index, and eventLevel is the index plus 1.
                     if (lastResults[i].playerPosition > -1)
                     {
                        //Create fake result which will be triggered as SWIM message
                        //Just so that the user may know that something happened... even though we don't know what..
                        SWIMManager.TournamentEndMessage tournamentResult = new SWIMManager.TournamentEndMessage();
                        tournamentResult.bp = lastResults[i].playerPosition;
                        tournamentResult.sv = lastResults[i].playerScore;
                        tournamentResult.tid = lastResults[i].tournamentId;
                        tournamentResult.n = "FakeResult_" + i;
                        tournamentResult.tcfg = new SWIMManager.TournamentCustomConfig();
                        tournamentResult.tcfg.eventLevel = i + 1;

                        // The event type is read from the SWRVE table named by the tournament's
                        // LiveEventConfig attribute and upper-cased, so the VERSUS check below
                        // ignores case.
                        string SWRVEConfigTableName = getTournamentSWRVEAttribute(tournamentResult.tid, "LiveEventConfig", string.Empty);
                        tournamentResult.tcfg.eventType = SWRVE.GetResourceAttribute<string>(SWRVEConfigTableName, "EventType", string.Empty).ToUpper();

                        // Cap the fake VERSUS score so the player still gets rewarded
                        if (tournamentResult.tcfg.eventType == "VERSUS" && tournamentResult.sv > 70)
                        {
                           tournamentResult.sv = 10;
                        }

                        GameData.Instance.AddTournamentEndMessage(tournamentResult);

                        AddFakeResult = true;

                        if(lastResults[i].swimAccountId != GameData.Instance.GetLastValidSWIMAccountID())
                        {
                           AddFakeResultDueRealTournament = true;
                        }
                     }
                  }

                  if (AddFakeResult)
                  {
                     // Saved results are cleared only when a message was added, so a later run
                     // does not turn the same results into messages again.
                     GameData.Instance.clearLastLiveEventTournamentsResults();
                     GameData.Instance.savePlayerData();
                  }

                  ReGenerate();
                  // ReGenerate starts a checker of its own when it still sees no result.
                  yield break;
               }
            }
         }

         yield return CoroutineUtils.General.WaitFor1000Ms;
      }
   }

   public void StartCheckingForRewardsAvailability()
   {
      // Each call starts another checker, and nothing here stops an earlier one.
      StartCoroutine(CheckingForResultsAvailability());
   }

   /// <summary>
   /// Ids below 10 get a leading zero: id 7 with LiveEventConfig reads the key
   /// Tournament07_LiveEventConfig from the LiveEvents resource, and id 12 reads
   /// Tournament12_LiveEventConfig.
   /// </summary>
   public static string getTournamentSWRVEAttribute(int tournamentId, string attributeName, string defaultValue = "")
   {
      // ReSharper disable once StringLiteralTypo
      string tableName = "Tournament" + (tournamentId < 10 ? "0" : string.Empty) + tournamentId;
      return SWRVE.GetResourceAttribute<string>("LiveEvents", tableName + "_" + attributeName, defaultValue);
   }

   public void OnSearchStateChange(bool isSearching)
   {
      if (_tiles == null)
      {
         return;
      }

      // Forwards the search state to every tile in list order.
      for (int i = 0; i < _tiles.Count; i++)
      {
         _tiles[i].OnSearchStateChange(isSearching);
      }
   }
}
