/*
 * Keeps one persistent live-events controller that fetches the current tournaments, turns each
 * into a LiveEvent configured from SWRVE resource attributes, and starts a chosen event in the
 * game scene. A fetch goes through requestTournamentsCoroutine to getTournamentsCompleted, which
 * rebuilds the event list, removes hidden types, ends stale progression and schedules local
 * notifications. _nextRequestTournamentsTimestamp is the shared state that drives fetching: 0
 * means a fetch is in flight, a negative value means no automatic refetch, and a positive value is
 * the time at which Update fetches again. playLiveEvent records the event's end time, which
 * checkHordeLevelProgression later uses to reset progress once that time has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using Stores;
using Swim.Social;

public class LiveEventsController : MonoBehaviour
{
	// To get the timestamp when the controller requested the tournaments from the server.
	private long _nextRequestTournamentsTimestamp = 1; // Start with this value to wait until Awake() is finished.

	int _debugEventTypeToShow = -1;

	/// <summary>
	/// The event whose start was interrupted by the connection popup; retryCheckConnectionRoutine
	/// replays it.
	/// </summary>
	LiveEvent _retryConnectionLiveEvent;

	[Serializable]
	private class GhostProfileInfo
	{
		public string profilePath;
		public int requiredLevel;
	}

	[SerializeField]
	private GhostProfileInfo[] _ghostProfiles;

	/// <summary>
	/// Ghosts handed in by the two-argument playLiveEvent. They survive an early return for the
	/// connection popup, so a retry still has them. They are cleared after one start.
	/// </summary>
	List<SessionPlayerGhostData> playerGhosts;

	/// <summary>
	/// Set by the "eventWepReq" console command. When true, isWeaponRequirementsMet always passes.
	/// </summary>
	bool _debugDisableWeaponRequirements = false;

	static LiveEventsController _instance;


	public static LiveEventsController Instance
	{
		get
		{
			// Lazy lookup covers callers that run before Awake has set the instance. The result is
			// null if no controller exists in the scene.
			if (_instance == null)
				_instance = GameObject.FindObjectOfType<LiveEventsController>();
			return _instance;
		}
	}

	private List<LiveEvent> _events = null; // Live events.

	void Awake()
	{
		// The first controller to wake becomes the singleton. A later copy hands processing to it
		// and removes itself, so console commands are registered only once.
		if (!_instance)
        {
			_instance = this;
		}
		else if (_instance != this)
        {
            // Process the events in the original start controller before destroying the new one.
            _instance.processLiveEvents();

            Destroy(gameObject);

            return;
		}

        DontDestroyOnLoad(gameObject);

        // Gives _events a list before anything reads it, because getEvents and hideEvents index it
        // without a null check.
        clearLiveEvents();

		ConsoleCommandManager.RegisterConsoleCommand("eventtype", eventTypeCmd, "will show only events of a given type");
		ConsoleCommandManager.RegisterConsoleCommand("eventWepReq", eventWepReqCmd, "disable/enable weapon requirements for events");
	}

	// Use this for initialization
	void Start()
	{
		requestTournaments();
	}

	// Update is called once per frame
	void Update()
	{
		if (_nextRequestTournamentsTimestamp > 0 && Utils.getSystemTimestamp() >= _nextRequestTournamentsTimestamp)
		{
			requestTournaments();
		}
	}

	void hideEvents()
	{
		List<string> eventsToHide = new List<string>();

		// A comma-separated list of event types, compared without regard to case. For example,
		// "horde, coop" hides HORDE and COOP events.
		string eventsToHideSWRVE = SWRVE.GetResourceAttribute<string>("LiveEvents", "EventsToHide", string.Empty);
		if (eventsToHideSWRVE != string.Empty)
		{
			eventsToHideSWRVE.Trim();
			string[] eventTypes = eventsToHideSWRVE.Split(new char[]{','});
			for (int i = 0; i < eventTypes.Length; i++)
			{
				eventsToHide.Add(eventTypes[i].Trim().ToUpper());
			}
		}

		// The loop walks backwards so RemoveAt does not shift the items that have not been checked
		// yet.
		for (int i = _events.Count - 1; i >= 0; i--)
		{
			if (eventsToHide.Contains(_events[i].eventType.ToUpper()))
			{
				_events.RemoveAt(i);
			}
		}
	}

	void getTournamentsCompleted(bool success, List<TournamentData> tournamentsData)
	{
		// Unity's overloaded equality is true for a destroyed component, so a callback that
		// arrives after destruction does nothing.
		if (this == null)
			return;

		if (!success)
		{
			// The timestamp stays 0 during the retry, so requestTournaments calls are still
			// ignored until a fetch succeeds.
			StartCoroutine(requestTournamentsCoroutine(0.5f));
			return;
		}

		// Clear and add all current events.
		clearLiveEvents();

		long currentTimestamp = Utils.getSystemTimestamp();
		for (int i = 0; i < tournamentsData.Count; i++)
		{
			// Calculate the end time based on the start time and the duration of the tournament.
			long endTime = currentTimestamp + (tournamentsData[i].Duration - (currentTimestamp - tournamentsData[i].StartTime) % tournamentsData[i].Duration);
			long startTime = endTime - tournamentsData[i].Duration;

			addLiveEvent(startTime, endTime, tournamentsData[i].TournamentId, tournamentsData[i].LeagueIds, tournamentsData[i].Group, tournamentsData[i].Duration);
		}

		// Hide desired events from data.
		hideEvents();

		// Process the received data.
		processLiveEvents();

		// Schedules the next fetch one second after the soonest running event ends. With no
		// running event there is no such time: -1 leaves the next fetch to the panel's request.
		_nextRequestTournamentsTimestamp = (getRemainingTimeOfCurrentEvent() < 0) ? -1 : Utils.getSystemTimestamp() + getRemainingTimeOfCurrentEvent() + 1; // One second extra.
	}

	IEnumerator requestTournamentsCoroutine(float delay)
	{
		// Real time is used, so a paused timeScale does not stall the request.
		yield return new WaitForSecondsRealtime(delay);

		// Until the social SDK exists, the check is repeated every half second.
		if (SocialSDK.Instance != null)
			LeaderboardController.Instance.GetTournaments(getTournamentsCompleted);
		else
			StartCoroutine(requestTournamentsCoroutine(0.5f));
	}

	public void forceRequestTournaments()
	{
		// Skips the in-flight guard and leaves the timestamp unchanged, so it can run alongside a
		// pending request.
		StartCoroutine(requestTournamentsCoroutine (0f));
	}

	public void requestTournaments(float delay = 0f)
	{
		if (!isRequestTournamentsCompleted())
			return;

		// Marks the request as in flight, blocking both Update and further calls until
		// getTournamentsCompleted sets a new value.
		_nextRequestTournamentsTimestamp = 0;
		StartCoroutine(requestTournamentsCoroutine(delay));
	}

	public bool isRequestTournamentsCompleted()
	{
		return (_nextRequestTournamentsTimestamp != 0);
	}

	void processLiveEvents()
	{
		// Progress is reset before notifications are scheduled, so both steps see the same
		// finished-event state.
		checkHordeLevelProgression();
		sheduleLocalNotification();
	}

	void checkHordeLevelProgression()
	{
		// Get current event end date.
		long currentLiveEventEndTimestamp = GameData.Instance.getLiveEventEndTimestamp();
		// The stored end time is set by playLiveEvent. Resetting it to 0 makes the cleanup run
		// once for each event that was played.
		if (currentLiveEventEndTimestamp > 0 && Utils.getSystemTimestamp() >= currentLiveEventEndTimestamp)
		{
			// The current live event has finished.
			GameData.Instance.setLiveEventEndTimestamp(0);

			// The last tournament end is recorded only when there are results for it.
			if (GameData.Instance.getLastLiveEventTournamentsResults().Count > 0)
				GameData.Instance.setLastTournamentEndTimestamp(currentLiveEventEndTimestamp);

			// Clear Horde progress.
			clearHordeProgress();
		}
	}

	public void clearHordeProgress()
	{
		// Increase the offer counter.
		GameData.Instance.SetLiveEventsOfferCounter(GameData.Instance.GetLiveEventsOfferCounter() + 1);

		// Clear the counter.
		GameData.Instance.resetLiveEventPlayedCount ();

		// Clear level progression.
		GameData.Instance.clearLiveEventsProgress ();

		// Clear best times.
		GameData.Instance.clearLiveEventBestTimes ();

		// Clear Layouts.
		GameData.Instance.clearLeaderboardsLayouts();

		// Save.
		GameData.Instance.savePlayerData ();
	}

	public void sheduleLocalNotification()
	{
		// Don't process notifications if the player have them disabled.
		if (!GameData.Instance.allowedNotifications)
			return;

		long currentEventNotificationTimestamp = GameData.Instance.getLiveEventNotificationTimestamp();
		// This is the absolute end time of the soonest-ending running event, or -1 if no event is
		// running.
		long newEventUpcomingCheck = getUpcomingTimeOfNextEvent();
		if (newEventUpcomingCheck > 0)
		{
			// The notification is rescheduled only when the stored time has passed or the upcoming
			// time has changed, so repeated processing of the same data does not reschedule it.
			if (Utils.getSystemTimestamp() >= currentEventNotificationTimestamp || newEventUpcomingCheck != currentEventNotificationTimestamp)
			{
				currentEventNotificationTimestamp = newEventUpcomingCheck;
				GameData.Instance.setLiveEventNotificationTimestamp(currentEventNotificationTimestamp);

				PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_EVENTS, TimeSpan.FromSeconds((double)(currentEventNotificationTimestamp - Utils.getSystemTimestamp())), 
				                                                            "Space Pioneer", Localizer.text("LIVE_EVENTS_NOTIFICATION"));

				// Notification for horde end.
				long remainingTimeOfCurrentEvent = getRemainingTimeOfCurrentEvent() - 3600; // Notify 1 hour before the event ends.
				bool isPlayingHordePossible = isPlayingHordeEventPossible();
				if (remainingTimeOfCurrentEvent > 0 && isPlayingHordePossible)
				{
					PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_EVENTS_END, TimeSpan.FromSeconds((double)remainingTimeOfCurrentEvent), 
					                                                            "Space Pioneer", Localizer.text("MESSAGE_HORDE_END"));
				}
			}
		}
	}

	// Format: "[0,0]=1.0;[1,9]=0.9; [10,19]=0.8; [20,29]=0.7; [30,39]=0.5; [40,40]=0.4; [41,49]=0.5; [50,59]=0.6; [60,69]=0.7; [70,79]=0.8; [80,89]=0.9; [90,92]=1.0"
	float getValueFromArrayDefinedByString(string arrayDefinition, int arrayIndex, float defaultValue = 1.0f, bool capArrayIndexToArraySize = false)
	{
		// Entries are scanned in order, and the first "[lo,hi]=value" whose range contains
		// arrayIndex wins. With the example format, index 40 gives 0.4 and index 45 gives 0.5.
		// Index 95 gives 1.0 only when capping is on, because the last entry's lower bound of 90
		// is reached; otherwise it gives defaultValue. A trailing ';' leaves an empty last entry,
		// which disables capping.
		string[] rawArrayByRanges = arrayDefinition.Split(new char[]{';'});
		for (int i = 0; i < rawArrayByRanges.Length; i++)
		{
			string rawRange = rawArrayByRanges[i];
			string[] rawIndexAndValue = rawRange.Trim().Split(new char[]{'='});
			if (rawIndexAndValue.Length == 2)
			{
				string[] rawIndexBoundaries = rawIndexAndValue[0].Split(new char[]{','});
				if (rawIndexBoundaries.Length == 2)
				{
					int lowerBoundIndex = 0;
					// Bounds that fail to parse become 0, because TryParse overwrites its out
					// value on failure.
					int.TryParse(rawIndexBoundaries[0].Trim(new char[]{'['}).Trim(), out lowerBoundIndex);
					int upperBoundIndex = 0;
					int.TryParse(rawIndexBoundaries[1].Trim(new char[]{']'}).Trim(), out upperBoundIndex);

					// Avoid considering the range if the player is at the last range and it higher than the max range.
					if (arrayIndex >= lowerBoundIndex)
					{
						// The last branch condition is to capCurrentWaveToMaximumWave and not return the default value.
						if (arrayIndex <= upperBoundIndex || (i == rawArrayByRanges.Length - 1 && capArrayIndexToArraySize))
						{
							float multiplier = 1.0f;
							// A value that fails to parse returns 0, not 1.0, because TryParse
							// overwrites the initial value.
							float.TryParse(rawIndexAndValue[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out multiplier);

							return multiplier;
						}
					}
				}
			}
		}

		return defaultValue;
	}

	void initializeEventDifficultyFromSWRVE(LiveEvent liveEvent)
	{
		// Difficulty values.
		string difficultyDamageMultiplierSWRVE = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "DifficultyDamageMultiplier", "[1,9999]=1.0");
		// The default string together with capping covers every player level from 1 upward. Level
		// 0 falls through to the 1f default.
		liveEvent.difficultyDamageMultiplier = getValueFromArrayDefinedByString(difficultyDamageMultiplierSWRVE, GameData.Instance.getPlayerLevel(), 1f, true);

		string difficultyHealthMultiplierSWRVE = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "DifficultyHealthMultiplier", "[1,9999]=1.0");
		liveEvent.difficultyHealthMultiplier = getValueFromArrayDefinedByString(difficultyHealthMultiplierSWRVE, GameData.Instance.getPlayerLevel(), 1f, true);

		// XP multiplier for enemies.
		liveEvent.xpMultiplierForEnemies = SWRVE.GetResourceAttribute<float>(liveEvent.resourceName, "XpMultiplierForEnemies", 1f);
	}

	void initializeEventRewardsFromSWRVE(LiveEvent liveEvent)
	{
		string eventRewardsConfigSWRVE = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "EventRewards", string.Empty);
		
		// An empty attribute splits into a single empty entry, which the loop skips.
		string[] rewards = eventRewardsConfigSWRVE.Split(new char[]{','});
		for(int i = 0; i < rewards.Length; i++)
		{
			rewards[i] = rewards[i].Trim();
			int count;

			// A leading integer token makes this a currency reward: "500 GEMS" gives 500 gems, and
			// "200" gives 200 coins. Anything else is kept as a custom reward string. An empty
			// entry (an empty attribute) is no reward.
			if (rewards[i] == string.Empty)
				continue;
			if (int.TryParse(rewards[i].Split(new char[]{' '})[0], out count))
			{
				// currency case.
				GameCurrency currency = (rewards[i].ToUpper().Contains("GEMS")) ? GameCurrency.GEMS : GameCurrency.COINS;
				liveEvent.rewards.Add(new LiveEventReward(count, currency));
			}
			else
			{
				// custom reward case.
				liveEvent.rewards.Add(new LiveEventReward(rewards[i]));
			}
		}
	}

	void initializeRankPointsRewardsFromSWRVE(LiveEvent liveEvent)
	{
		string eventRewardsConfigSWRVE = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "RankPointsRewards", string.Empty);
		// The parsed ints are copied into a new list owned by the event.
		liveEvent.rankPointsRewards = new List<int>(Utils.getArrayOfIntsFromString(eventRewardsConfigSWRVE));
	}

	void initializeHordeEventFromSWRVE(LiveEvent liveEvent)
	{
		// Config name in its own SWRVE resource.
		liveEvent.configSWRVE = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "HordeConfig", string.Empty);
	}

	void initializeBossFightEventFromSWRVE(LiveEvent liveEvent)
	{
	}

	void initializeWeaponRequirementFromSWRVE(LiveEvent liveEvent)
	{
		// Weapon requirement.
		string weaponRequirements = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "WeaponRequirement", string.Empty);
		// Expected form is "NAME LEVEL", for example "laser 3", which gives LASER at level 3.
		// Split always returns at least one element, so the outer branch always runs.
		string[] weaponNameAndLevelRequired = weaponRequirements.Split(new char[]{' '});
		if (weaponNameAndLevelRequired.Length >= 1)
		{
			// A missing level means level 1. A level that fails to parse becomes 0, which
			// isWeaponRequirementsMet treats as no requirement.
			int requiredLevel = 1;
			if (weaponNameAndLevelRequired.Length >= 2)
			{
				int.TryParse(weaponNameAndLevelRequired[1].Trim(), out requiredLevel);
			}

			string requiredWeaponName = weaponNameAndLevelRequired[0].Trim().ToUpper();
			// Check if it exists.
			if (requiredWeaponName != string.Empty && GameData.Instance.getSkills().SkillsDictionary.ContainsKey(requiredWeaponName))
			{
				string requiredWeaponSpecsId = GameData.Instance.getSkills().SkillsDictionary[requiredWeaponName].AssociatedSpecsId;
				liveEvent.requiredWeaponId = ListConfig<WeaponSpecs, WeaponIds>.getIdByStringId(requiredWeaponSpecsId);
				liveEvent.requiredWeaponName = requiredWeaponName;
				liveEvent.requiredWeaponLevel = requiredLevel;
			}
			else
			{
				liveEvent.requiredWeaponName = string.Empty;
				liveEvent.requiredWeaponId = WeaponIds.WEAPON_PLAYER_DEFAULT;
				liveEvent.requiredWeaponLevel = 0;
			}
		}
	}

	private void addLiveEvent(long startTime, long endTime, int tournamentId, int[] leagueIds, int group, long duration)
	{
		// The tournament's "LiveEventConfig" attribute names the SWRVE resource that holds all of
		// the event's settings below.
		string resourceEventConfig = getTournamentSWRVEAttribute(tournamentId, "LiveEventConfig", string.Empty);

		long currentTimestamp = Utils.getSystemTimestamp();
		
		// Skip the event if it has already ended or has no config.
		if (currentTimestamp >= endTime || resourceEventConfig == string.Empty)
			return;

		LiveEvent liveEvent = new LiveEvent();
		liveEvent.resourceName = resourceEventConfig;
		liveEvent.tournamentId = tournamentId;
		// A missing or unparsable id leaves globalLeaderboardId at 0.
		int.TryParse(getTournamentSWRVEAttribute(tournamentId, "GlobalLeaderboardId", string.Empty), out liveEvent.globalLeaderboardId);
		liveEvent.leagueIds = leagueIds;
		liveEvent.endTimestamp = endTime;
		liveEvent.startTimestamp = startTime;
		liveEvent.group = group;
		liveEvent.duration = duration;
		// Stored upper case; every type comparison in this class relies on that.
		liveEvent.eventType = SWRVE.GetResourceAttribute<string>(resourceEventConfig, "EventType", string.Empty).ToUpper();
		liveEvent.eventLevel = SWRVE.GetResourceAttribute<int>(resourceEventConfig, "EventLevel", 1) - 1; // "-1" it's to convet from index-one to index-zero.
		// The type is used as the folder. getMapConfigName returns only the bare MapConfig value,
		// without this prefix.
		liveEvent.mapConfig = "Config/LiveEvents/" + liveEvent.eventType + "/" + SWRVE.GetResourceAttribute<string>(resourceEventConfig, "MapConfig", string.Empty);
		liveEvent.requiredPlayerLevel = SWRVE.GetResourceAttribute<int>(resourceEventConfig, "RequiredPlayerLevel", 0);
		// Only the text "true", in any case, enables the free first entry.
		liveEvent.firstEntryForFree = (SWRVE.GetResourceAttribute<string>(resourceEventConfig, "FirstEntryForFree", "false").ToUpper() == "TRUE");
		liveEvent.setEntranceFeeFromString(SWRVE.GetResourceAttribute<string>(resourceEventConfig, "EntranceFee", string.Empty));
		initializeEventDifficultyFromSWRVE(liveEvent);
		initializeEventRewardsFromSWRVE(liveEvent);
		initializeRankPointsRewardsFromSWRVE(liveEvent);
		initializeWeaponRequirementFromSWRVE(liveEvent);

		// Details based on the event type.
		if (liveEvent.eventType == "HORDE")
			initializeHordeEventFromSWRVE(liveEvent);
		else if (liveEvent.eventType == "BOSSFIGHT")
			initializeBossFightEventFromSWRVE(liveEvent);

		_events.Add(liveEvent);
	}

	void clearLiveEvents()
    {
        _events = new List<LiveEvent>();
    }

	long dateTimeStringToTimestamp(string dateTimeString)
	{
		DateTime dtDateTime;
		// A null provider means the current culture. The parsed value has an unspecified Kind, and
		// DateTime subtraction ignores Kind, so the text is read as UTC. The result is seconds
		// since the epoch, or -1 if parsing fails.
		if (DateTime.TryParseExact(dateTimeString, "yyyy-MM-dd HH:mm", null, DateTimeStyles.None, out dtDateTime))
		{
			DateTime dtDateTimeBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return Convert.ToInt64((dtDateTime - dtDateTimeBase).TotalSeconds);
		}
		
		return -1;
	}

	public List<LiveEvent> getEvents(bool activeEventsOnly)
    {
		List<LiveEvent> activeEvents = new List<LiveEvent>();

		long currentTimestamp = Utils.getSystemTimestamp();
		for (int i = 0; i < _events.Count; i++) {
			// With activeEventsOnly false, upcoming events are included as well; ended events are
			// excluded in both modes. The returned list is new, but it holds the same LiveEvent
			// objects as _events.
			if ((currentTimestamp >= _events[i].startTimestamp) || !activeEventsOnly) { // start event
				if (currentTimestamp < _events[i].endTimestamp) { // end event
					activeEvents.Add(_events [i]);
				}
			}
		}

		return activeEvents;
    }

	/// <summary>
	/// Bools whether all live events were finished.
	/// </summary>
	/// <returns><c>true</c>, if all live events in that event group where finished, <c>false</c> otherwise.</returns>
	public bool wasAllLiveEventsFinished()
	{
		// True once the stored finished count reaches 6.
		return (GameData.Instance.GetLiveEventFinishedCount() >= 6);
	}

	public bool isPlayingHordeEventPossible()
	{
		List<LiveEvent> activeEvents = getEvents(true);
		for (int i = 0; i < activeEvents.Count; i++) 
		{
			if (activeEvents[i].eventType == "HORDE")
			{
				// Only a running HORDE event that the player's level already allows counts as
				// playable.
				if (GameData.Instance.getPlayerLevel() >= activeEvents[i].requiredPlayerLevel)
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool isLiveEventAvailable(string eventType)
	{
		List<LiveEvent> activeEvents = getEvents(true);
		for (int i = 0; i < activeEvents.Count; i++) 
		{
			// The comparison is exact, so callers must pass the type in upper case.
			if (activeEvents[i].eventType == eventType)
			{
				return true;
			}
		}

		return false;
	}

	// -1 if there is no running live event.
	public long getRemainingTimeOfCurrentEvent()
	{
		long minRemaining = long.MaxValue;
		
		long currentTimestamp = Utils.getSystemTimestamp();

		if (_events == null) {
			return -1;
		}
		
		for (int i = 0; i < _events.Count; i++) {
			if ((currentTimestamp >= _events[i].startTimestamp) && (currentTimestamp < _events[i].endTimestamp)) { // check event has started.
				// Keeps the smallest time left among running events. For example, events ending in
				// 300 s and 1200 s give 300. Because now is before each end time, any result found
				// is at least 1.
				if (minRemaining >= _events[i].endTimestamp - currentTimestamp)
					minRemaining = _events[i].endTimestamp - currentTimestamp;
			}
		}
		
		return (minRemaining != long.MaxValue) ? minRemaining : -1;
	}

	public long getUpcomingTimeOfNextEvent()
	{
		long minRemaining = getRemainingTimeOfCurrentEvent();

		// Turns the remaining seconds into an absolute timestamp, and passes -1 through unchanged.
		return (minRemaining >= 0) ? Utils.getSystemTimestamp() + minRemaining : -1;
	}

	void retryCheckConnection()
	{
		StartCoroutine(retryCheckConnectionRoutine());
	}

	IEnumerator retryCheckConnectionRoutine()
	{
		// Waits 100 ms in real time after the popup's retry before replaying the stored event.
		yield return CoroutineUtils.Realtime.WaitFor100Ms;
		playLiveEvent(_retryConnectionLiveEvent);
	}

	public void playLiveEvent(LiveEvent liveEvent, List<SessionPlayerGhostData> ghosts){
		playerGhosts = ghosts;
		playLiveEvent (liveEvent);
	}
			
	public void playLiveEvent(LiveEvent liveEvent)
	{
		// Checks if a transition is already playing.
		if (TransitionManager.Instance.isTransitioning ())
			return;

		// Check if there's internet connection.
		if (!InternetConnectionManager.Instance.isConnected())
		{
			_retryConnectionLiveEvent = liveEvent;

			CheckInternetConnection checkInternetConnection = FindObjectOfType<CheckInternetConnection> ();
			// The popup calls retryCheckConnection. If there is no popup, or showPopup returns
			// false, the start continues without a connection.
			if (checkInternetConnection && checkInternetConnection.showPopup (retryCheckConnection))
                return;
		}
		
		// Increment the number of times the player played this event.
		GameData.Instance.increaseLiveEventPlayedCount();
		GameData.Instance.savePlayerData ();
		// The first entry was the free one: the fees of the listed events are read again for the count.
		foreach (LiveEvent listedEvent in _events)
			listedEvent.setEntranceFeeFromString(SWRVE.GetResourceAttribute<string>(listedEvent.resourceName, "EntranceFee", string.Empty));

		// Target end date.
		GameData.Instance.setLiveEventEndTimestamp(liveEvent.endTimestamp);

		// Only COOP and VERSUS sessions take ghosts. Any other type still transitions to the game,
		// but without a session being set here.
		if (liveEvent.eventType == "HORDE")
		{
			GameData.Instance.setHordeSession(liveEvent);
		}
		else if (liveEvent.eventType == "BOSSFIGHT")
		{
			GameData.Instance.setBossFightEventSession(liveEvent);
		}
		else if (liveEvent.eventType == "COOP")
		{
			GameData.Instance.setCoopEventSession(liveEvent);
			// Add all the ghosts available for coop matchmaking.
			if (playerGhosts != null)
			{
				for (int i = 0; i < playerGhosts.Count; i++)
				{
					GameData.Instance.addSessionGhost(playerGhosts[i]);
				}
			}
		}
		else if (liveEvent.eventType == "VERSUS")
		{
			GameData.Instance.setVersusEventSession(liveEvent);
			// Add all the ghosts available for versus matchmaking.
			if (playerGhosts != null)
			{
				for (int i = 0; i < playerGhosts.Count; i++)
				{
					GameData.Instance.addSessionGhost(playerGhosts[i]);
				}
			}
		}
		// Clearing here stops a later one-argument playLiveEvent from reusing these ghosts.
		playerGhosts = null;

		TransitionManager.Instance.transitionTo("Game");

		// SWRVE: Send event.
		var parameters_live_event_start = new SWRVE.EventBuilder();
		// The level is shown one-based; eventLevel was stored zero-based.
		parameters_live_event_start.AddParam("name", liveEvent.eventType + " LEVEL " + (liveEvent.eventLevel + 1));
		SWRVE.SendEvent("liveEvent.start", parameters_live_event_start);
		SWRVE.SendUserAttributes(false);
	}

	public bool isWeaponRequirementsMet(LiveEvent liveEvent)
	{
		if (liveEvent.requiredWeaponLevel == 0 || liveEvent.requiredWeaponName == string.Empty || _debugDisableWeaponRequirements)
			return true;
		
		Skill requiredSkill = GameData.Instance.getSkills().SkillsDictionary[liveEvent.requiredWeaponName];
		// Skill levels are zero-based, so 1 is added to match the one-based requirement. A locked
		// skill counts as 0. For example, a skill at index 2 meets a requirement of 3.
		int requiredSkillCurrentLevel = (requiredSkill.IsLocked()) ? 0 : GameData.Instance.getSkillLevel(requiredSkill.Id) + 1;
		
		return (requiredSkillCurrentLevel >= liveEvent.requiredWeaponLevel);
	}

	public static string getTournamentSWRVEAttribute(int tournamentId, string attributeName, string defaultValue = "")
	{
		// Ids below 10 are zero-padded. Id 7 reads "Tournament07_<attribute>", and id 12 reads
		// "Tournament12_<attribute>".
		string tournamentIndexString = "Tournament" + ((tournamentId < 10) ? "0":string.Empty) + tournamentId;
		return SWRVE.GetResourceAttribute<string>("LiveEvents", tournamentIndexString + "_" + attributeName, defaultValue);
	}

	public static List<TournamentReward> getTournamentRewards(int leagueIndex, int eventLevel)
	{
		// The level and league are made one-based in the attribute keys.
		string rewardsPerPosition = SWRVE.GetResourceAttribute<string>("LiveEvents", 
		                                                               "TournamentRewards_Level" + (eventLevel + 1) + "_League" + (leagueIndex + 1), string.Empty);

		string rankPointsPerPosition = SWRVE.GetResourceAttribute<string>("LiveEvents", 
		                                                                   "TournamentRankPointsRewards_Level" +  (eventLevel + 1) + "_League" + (leagueIndex + 1), string.Empty);
		
		List<TournamentReward> tournamentRewards = new List<TournamentReward>();
		Dictionary<int, int> rankPointsRange = new Dictionary<int, int>();

		// Parse Ranking points.
		string[] rawRankPointsByRange = rankPointsPerPosition.Split(new char[]{';'});
		for (int i = 0; i < rawRankPointsByRange.Length; i++)
		{
			string rawRange = rawRankPointsByRange[i];
			string[] rawIndexAndValue = rawRange.Trim().Split(new char[]{'='});
			if (rawIndexAndValue.Length == 2)
			{
				string[] rawIndexBoundaries = rawIndexAndValue[0].Split(new char[]{','});
				if (rawIndexBoundaries.Length == 2)
				{
					int upperBoundIndex = 0;
					int.TryParse(rawIndexBoundaries[1].Trim(new char[]{']'}).Trim(), out upperBoundIndex);
					
					int rankPointsReward = 0;
					int.TryParse(rawIndexAndValue[1].Trim(), out rankPointsReward);
					
					// Rank points are keyed only by each range's upper bound; the lower bound is
					// ignored. A repeated upper bound keeps the later value.
					rankPointsRange[upperBoundIndex] = rankPointsReward;
				}
			}
		}
		
		// Parse tournament rewards amount.
		string[] rawRewardsByRange = rewardsPerPosition.Split(new char[]{';'});
		for (int i = 0; i < rawRewardsByRange.Length; i++)
		{
			string rawRange = rawRewardsByRange[i];
			string[] rawIndexAndReward = rawRange.Trim().Split(new char[]{'='});
			if (rawIndexAndReward.Length == 2)
			{
				string[] rawIndexBoundaries = rawIndexAndReward[0].Split(new char[]{','});
				if (rawIndexBoundaries.Length == 2)
				{					
					int upperBoundIndex = 0;
					int.TryParse(rawIndexBoundaries[1].Trim(new char[]{']'}).Trim(), out upperBoundIndex);

					// Check if there's rank points defined, otherwise, default to zero.
					int rankPoints = (rankPointsRange.ContainsKey(upperBoundIndex)) ? rankPointsRange[upperBoundIndex] : 0;

					TournamentReward tournamentReward;
					tournamentReward = new TournamentReward();
					tournamentReward.lastPosition = upperBoundIndex;
					tournamentReward.reward = new CustomReward(rawIndexAndReward[1].Trim());
					tournamentReward.rankPoints = rankPoints;

					tournamentRewards.Add(tournamentReward);
				}
			}
		}

		return tournamentRewards;
	}

    public static string getMapConfigName(int tournamentId)
    {
		string resourceEventConfig = getTournamentSWRVEAttribute(tournamentId, "LiveEventConfig", string.Empty);
		// A tournament without a config looks up MapConfig under an empty resource name.
		return SWRVE.GetResourceAttribute<string>(resourceEventConfig, "MapConfig", string.Empty);
    }

	void eventTypeCmd(string args){
		if (args != string.Empty) {
			_debugEventTypeToShow = -1;
			// A non-numeric argument becomes 0, because TryParse overwrites the -1. The refetch is
			// ignored while a request is in flight.
			int.TryParse (args, out _debugEventTypeToShow);
			requestTournaments (0);
		}
	}

	void eventWepReqCmd(string args){
		if (args != string.Empty) {
			int cmdValue = 0;
			int.TryParse (args, out cmdValue);
			// "0" or a non-numeric argument disables the weapon requirements; any other number
			// enables them.
			_debugDisableWeaponRequirements = (cmdValue == 0);
		}
	}

	public GhostProfileConfig getGhostProfile(int playerLevel)
	{
		int profileIndex = 0;
		// Scans from the highest entry down to index 1 and stops at the first requiredLevel the
		// player has reached. With levels [1,10,20], player level 15 picks entry 1 and level 5
		// falls back to entry 0. An empty array throws at the load.
		for (int i = _ghostProfiles.Length - 1; i > 0; i--)
		{
			if (playerLevel >= _ghostProfiles[i].requiredLevel)
			{
				profileIndex = i;
				break;
			}
		}

		return Resources.Load<GhostProfileConfig>(_ghostProfiles[profileIndex].profilePath);
	}
}
