/*
 * Shows one finished live-event tournament's result on a UI tile and lets the player claim its
 * reward. setTournamentResult is the entry point: it stores the end message, picks the reward tier
 * from the player's zero-based place, sets the league emblem and the promotion or demotion text,
 * and formats the score. It then starts a coroutine that loads environment and enemy prefabs into
 * a background scene, which a camera renders into the tile's RawImage. claimReward saves the
 * message removal and grants currency, or opens the chest panel whose continue button runs
 * claimCompleted; it also stores the league index that updateLeagueInfo already shifted. OnEnable,
 * OnDisable and HandleDestroy show, hide or release the camera and spawned objects as the tile's
 * visibility changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class TournamentResultTileHandler : MonoBehaviour
{
	/// <summary>
	/// claimCompleted invokes this with the tile's index, so the owner can rebuild that one tile
	/// after a claim.
	/// </summary>
	public delegate void NeedRefreshDelegate(int index);

	/// <summary>
	/// Each entry describes one league and is indexed by league index. leagueEmblems is indexed 0
	/// for first place, 1 for second or third, and 2 for any other place.
	/// </summary>
	[Serializable]
	public struct LeagueInfo
	{
		public Sprite[] leagueEmblems;
		public Color leaugeColor;
	}
	public Text titleText;
	public Text playerTournamentPositionText;
	public Text playerBestTimeText;
	public Text playerBestTimeLabelText;

	
	public GameObject loadingIndicator;
	public RawImage backgroundRawImage;

	public Image claimBackgroundImage;
	public Image claimForegroundImage;
	public GameObject claimButton;

	/// <summary>
	/// OnSearchForBots applies these to the claim button's two images.
	/// </summary>
	public Color DisabledButtonBackgroundColor;
	public Color DisabledButtonForegroundColor;
	public Color EnableButtonBackgroundColor;
	public Color EnabledButtonForegroundColor;

	[Header("League Info")]
	public Image leagueInfoBar;
	public Text leagueInfoText;
	public GameObject promoteArrow;
	public GameObject demoteArrow;
	public Image leagueEmblemImage;
	/// <summary>
	/// Must have an entry for every league index that updateLeagueInfo can produce. Promotion stops
	/// at index 4.
	/// </summary>
	public LeagueInfo[] leaguesInfo;

	[Header("Rewards")]
	public Image chestRewardImage;
	public Text chestNameText;
	public Image currencyRewardImage;
	public Text currencyRewardAmountText;
	public Text rankPointsAmountText;
	public Sprite coinsImage;
	public Sprite gemsImage;
	/// <summary>
	/// Stays null until setTournamentResult runs, and OnEnable uses that to skip building the
	/// background.
	/// </summary>
	private SWIMManager.TournamentEndMessage _tournamentMessage = null;
	private TournamentReward _playerReward = default(TournamentReward);
	/// <summary>
	/// Holds the league index after any promotion or demotion. leagueProgression saves it, and the
	/// analytics event reports it.
	/// </summary>
	private int _currentLeagueIndex = 0;
	/// <summary>
	/// Both objects are spawned under the background handler's EnvironmentSceneRoot and are
	/// destroyed only by this tile.
	/// </summary>
	private GameObject _environmentObject = null;
	private GameObject _enemiesObject = null;

	public NeedRefreshDelegate OnNeedRefresh;

	private int tileIndex;

	private LiveEventsBackgroundHandler liveEventsBackgroundHandlerRef;
	/// <summary>
	/// Awake fills this with any instance in the scene. The coroutine then replaces it with the
	/// passed panel's handler for the event type.
	/// </summary>
	private LiveEventsAllBackgroundsHandler LiveEventsAllBackgroundsHandlerRef;
	/// <summary>
	/// This camera renders the background scene into backgroundRawImage.
	/// </summary>
	private GameObject cameraObject;

	private LiveEventsPanelHandler LiveEventsPanelHandlerReference;
	
	/// <summary>
	/// HORDE and BOSSFIGHT titles use keys with the level number, so HORDE level 3 looks up
	/// "HORDE_TITLE_LEVEL_3". Other event types use the type string itself as the key, and a null
	/// or empty type blanks the title.
	/// </summary>
	private void setTitle()
	{
		if (_tournamentMessage.tcfg.eventType == null || _tournamentMessage.tcfg.eventType == string.Empty)
		{
			titleText.text = string.Empty;
			return;
		}

		switch (_tournamentMessage.tcfg.eventType)
		{
		case "HORDE": titleText.text = Localizer.text("HORDE_TITLE_LEVEL_" + _tournamentMessage.tcfg.eventLevel); break;
		case "BOSSFIGHT": titleText.text = Localizer.text("BOSSFIGHT_TITLE_LEVEL_" + _tournamentMessage.tcfg.eventLevel); break;
		default: titleText.text = Localizer.text(_tournamentMessage.tcfg.eventType); break;
		}
	}

	private void updateReward()
	{
		// eventLevel is one-based, so lookups by level subtract 1.
		int leagueIndex = GameData.Instance.getTournamentLeagueIndex(_tournamentMessage.tcfg.eventType, _tournamentMessage.tcfg.eventLevel - 1);
		System.Collections.Generic.List<TournamentReward> rewards = LeaderboardController.Instance.getTournamentRewards(leagueIndex, _tournamentMessage.tcfg.eventLevel - 1);
		// A place beyond every tier earns nothing.
		_playerReward = new TournamentReward { reward = new CustomReward("0") };
		int position = _tournamentMessage.bp;

		for (int i = 0; i < rewards.Count; i++)
		{
			// lastPosition is an exclusive bound on the zero-based place, and the first tier that
			// matches wins, so tiers must be sorted by ascending lastPosition. If no tier matches,
			// _playerReward keeps the empty reward.
			if (position < rewards[i].lastPosition)
			{
				_playerReward = rewards[i];
				break;
			}
		}

		// All reward widgets are hidden first so that only the one matching the reward type shows.
		// Any other reward type leaves just the rank points visible.
		chestRewardImage.gameObject.SetActive(false);
		chestNameText.gameObject.SetActive(false);
		currencyRewardImage.gameObject.SetActive(false);
		currencyRewardAmountText.gameObject.SetActive(false);

		switch (_playerReward.reward.rewardType)
		{
		case RewardType.REWARD_CHEST:
			// The chest asset is loaded from Resources by file name only to read its localized
			// name and its icon.
			TokenCurrencyChest tokenChest = Resources.Load<TokenCurrencyChest>(_playerReward.reward.getChestFilename());
			chestNameText.text = Localizer.text(tokenChest.ChestName);
			chestNameText.gameObject.SetActive(true);
			chestRewardImage.sprite = tokenChest.ChestIcon;
			chestRewardImage.gameObject.SetActive(true);
			break;
		case RewardType.REWARD_GEMS:
			currencyRewardImage.sprite = gemsImage;
			currencyRewardImage.gameObject.SetActive(true);
			currencyRewardAmountText.gameObject.SetActive(true);
			currencyRewardAmountText.text = string.Format("+{0}", _playerReward.reward.amount);
			break;
		case RewardType.REWARD_COINS:
			currencyRewardImage.sprite = coinsImage;
			currencyRewardImage.gameObject.SetActive(true);
			currencyRewardAmountText.gameObject.SetActive(true);
			currencyRewardAmountText.text = string.Format("+{0}", _playerReward.reward.amount);
			break;
		default:
			break;
		}

		rankPointsAmountText.text = string.Format("+{0}", _playerReward.rankPoints);
	}

	
	/// <summary>
	/// With delayStart true, the coroutine waits one frame before starting. setTournamentResult
	/// passes true and OnEnable passes false.
	/// </summary>
	private IEnumerator setEnvironmentBackground(bool delayStart)
	{
		if (delayStart)
		{
			yield return null;
		}

		loadingIndicator.SetActive(true);

		LiveEventsPanelHandler liveEventsPanel = FindObjectOfType<LiveEventsPanelHandler>();
		LiveEventsAllBackgroundsHandler allBackgroundsHandler = null;
		LiveEventHordeEnvironmentPrefabConfig[] enviroPrefabConfigs = null;

		string mapConfigName = LiveEventsController.getMapConfigName(_tournamentMessage.tid);
		string enemiesPrefabPath = string.Empty;

		string enviroPrefabPath = string.Empty;
		PlanetIds planetTypeId = PlanetIds.PLANET_RANDOM;

		// The event type selects the background set, the environment list and the enemy prefab
		// path. The enemy path array is indexed by eventLevel - 1.
		if (_tournamentMessage.tcfg.eventType == "HORDE")
		{
			allBackgroundsHandler = liveEventsPanel.HordeBackgroundsHandler;
			enviroPrefabConfigs = liveEventsPanel.LiveEventHordeEnvironments;
			enemiesPrefabPath = liveEventsPanel.LiveEventHordeEnemiesForLevelPrefabPath[_tournamentMessage.tcfg.eventLevel - 1];
			// The handler stored here comes from the panel passed to setTournamentResult, not from
			// the one found on the line above.
			LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.HordeBackgroundsHandler;
		}
		else if (_tournamentMessage.tcfg.eventType == "BOSSFIGHT")
		{
			allBackgroundsHandler = liveEventsPanel.BossFightsBackgroundsHandler;
			enviroPrefabConfigs = liveEventsPanel.LiveEventBossFightEnvironments;
			enemiesPrefabPath = liveEventsPanel.LiveEventBossFightEnemiesForLevelPrefabPath[_tournamentMessage.tcfg.eventLevel - 1];
			LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.BossFightsBackgroundsHandler;
		}
		else
		{
			allBackgroundsHandler = liveEventsPanel.CustomEventBackgroundsHandler;
			enviroPrefabConfigs = liveEventsPanel.LiveEventCustomEnvironments;
			enemiesPrefabPath = liveEventsPanel.LiveEventCustomEnemiesForLevelPrefabPath[_tournamentMessage.tcfg.eventLevel - 1];
			LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.CustomEventBackgroundsHandler;
		}

		// The config is loaded from "Config/LiveEvents/<eventType>/<mapConfigName>", so for
		// example "Config/LiveEvents/HORDE/" followed by the map name.
		LiveEventLevelConfig mapConfig = Resources.Load<LiveEventLevelConfig>("Config/LiveEvents/" + _tournamentMessage.tcfg.eventType + "/" + mapConfigName);
		planetTypeId = mapConfig.planetTypeId;


		if (_tournamentMessage.tcfg.eventType == "HORDE")
		{
			// A horde map config can name its tile environment directly. The cast relies on HORDE
			// configs being HordeLevelConfig.
			enviroPrefabPath = ((HordeLevelConfig)mapConfig).hordeTileEnviroPrefab;
		}

		// With no direct path, the first environment config whose PlanetId matches the map's
		// planet is used.
		if (enviroPrefabPath == string.Empty)
		{
			for (int i = 0; i < enviroPrefabConfigs.Length; i++)
			{
				if (enviroPrefabConfigs[i].PlanetId == planetTypeId)
				{
					enviroPrefabPath = enviroPrefabConfigs[i].EnvironmentPrefabPath;
					break;
				}
			}
		}

		ResourceRequest environmentAsyncObject = null;

		if (enviroPrefabPath != string.Empty)
		{
			environmentAsyncObject = Resources.LoadAsync(enviroPrefabPath);
		}

		ResourceRequest enemiesAsyncObject = null;

		if (enemiesPrefabPath != string.Empty)
		{
			enemiesAsyncObject = Resources.LoadAsync(enemiesPrefabPath);
		}

		// When either path is empty, the coroutine stops here and spawns nothing.
		if (enviroPrefabPath == string.Empty || enemiesPrefabPath == string.Empty)
		{
			yield break;
		}


		// Waits frame by frame until both asynchronous loads have finished.
		while (!environmentAsyncObject.isDone || !enemiesAsyncObject.isDone)
		{
			yield return null;
		}

		if (LiveEventsAllBackgroundsHandlerRef != null)
		{
			// Backgrounds are indexed by eventLevel - 1. That background's camera is switched on,
			// and its target texture becomes the tile image.
			liveEventsBackgroundHandlerRef = LiveEventsAllBackgroundsHandlerRef.Backgrounds[_tournamentMessage.tcfg.eventLevel - 1].GetComponent<LiveEventsBackgroundHandler>();
			cameraObject = liveEventsBackgroundHandlerRef.NoLeaderboardsCameraObject;
			cameraObject.SetActive(true);
			backgroundRawImage.texture = cameraObject.GetComponent<Camera>().targetTexture;
		}

		// The scene root can be shared, so prefabs are spawned only into an empty root. If the
		// root is already filled, the assets just loaded go unused and are released.
		if (liveEventsBackgroundHandlerRef.EnvironmentSceneRoot.transform.childCount == 0)
		{
			_environmentObject = Instantiate(environmentAsyncObject.asset, liveEventsBackgroundHandlerRef.EnvironmentSceneRoot.transform) as GameObject;
			_environmentObject.SetActive(true);
			_enemiesObject = Instantiate(enemiesAsyncObject.asset, liveEventsBackgroundHandlerRef.EnvironmentSceneRoot.transform) as GameObject;
			_enemiesObject.SetActive(true);
		}
		else
		{
			Resources.UnloadUnusedAssets();
		}	
			
		loadingIndicator.SetActive(false);
	}

	/// <summary>
	/// Must run before claimReward or before OnEnable can build anything. It stores the panel
	/// reference and index that the coroutine and claimCompleted read later.
	/// </summary>
	public void setTournamentResult(SWIMManager.TournamentEndMessage endMessage, int inIndex, LiveEventsPanelHandler LiveEventsPanelHandlerReferenceToSet)
	{
		LiveEventsPanelHandlerReference = LiveEventsPanelHandlerReferenceToSet;
		tileIndex = inIndex;
		_tournamentMessage = endMessage;
		updateReward();
		updateLeagueInfo();

		// bp is the zero-based place and is shown one-based, so bp 0 displays "1".
		playerTournamentPositionText.text = (_tournamentMessage.bp + 1).ToString();
		if (_tournamentMessage.tcfg.eventType == "VERSUS")
		{
			playerBestTimeText.text = _tournamentMessage.sv.ToString();
			playerBestTimeLabelText.text = Localizer.text("YOUR_BEST_SCORE");
		}
		else
		{
			// Outside VERSUS, sv counts hundredths of a second. For example, sv 6543 becomes 65430
			// ms, which is 1 whole minute plus 5 + 0.43 seconds, shown as "01:05.43". This branch
			// leaves the label text unchanged.
			TimeSpan time = TimeSpan.FromMilliseconds(_tournamentMessage.sv * 10);
			playerBestTimeText.text = string.Format("{0:00}:{1:00.00}", (int)time.TotalMinutes, time.Seconds + time.Milliseconds / 1000f);
		}

		setTitle();
		StartCoroutine(setEnvironmentBackground(true));
	}

	public void setButtonId(int buttonId)
	{
	}

	/// <summary>
	/// For chests the rewardType parameter carries the chest's name, and for other types it carries
	/// the enum name. The league parameter is the index after updateLeagueInfo's adjustment.
	/// </summary>
	private void sendTournamentEndEvent()
	{
		SWRVE.EventBuilder builder = new SWRVE.EventBuilder();
		builder.AddParam("name", _tournamentMessage.tcfg.eventType + " LEVEL " + _tournamentMessage.tcfg.eventLevel);
		builder.AddParam("rewardType", _playerReward.reward.rewardType.Equals(RewardType.REWARD_CHEST) ? _playerReward.reward.rewardName : _playerReward.reward.rewardType.ToString());
		builder.AddParam("amount", _playerReward.reward.amount);
		builder.AddParam("rankPoints", _playerReward.rankPoints);
		builder.AddParam("league", _currentLeagueIndex);
		SWRVE.SendEvent("liveEvent.seasonEnd", builder);
	}

	/// <summary>
	/// The emblem comes from the league before any change. Places 0 to 2 promote unless the index
	/// is already 4 or more, places 16 and up demote unless it is 0, and places 3 to 15 keep the
	/// league. Example: league 2 with bp 1 takes emblem 1 of league 2, moves to index 3 and shows
	/// "LEAGUE_TOURNAMENT_PROMOTION_4". The arrow bobs 10 local units in an endless loop.
	/// </summary>
	private void updateLeagueInfo()
	{
		promoteArrow.SetActive(false);
		demoteArrow.SetActive(false);
		var position = _tournamentMessage.bp;
		_currentLeagueIndex = GameData.Instance.getTournamentLeagueIndex(_tournamentMessage.tcfg.eventType, _tournamentMessage.tcfg.eventLevel - 1);
		int index = position == 0 ? 0 : position < 3 ? 1 : 2;
		leagueEmblemImage.sprite = leaguesInfo[_currentLeagueIndex].leagueEmblems[index];
		if (position >= 0 && position < 3 && _currentLeagueIndex < 4)
		{
			++_currentLeagueIndex;
			
			promoteArrow.SetActive(true);
			var hash = iTween.Hash("easeType", iTween.EaseType.easeOutSine, "y", 10f, "time", .75f, "islocal", true, "looptype", iTween.LoopType.loop);
			iTween.MoveTo(promoteArrow.gameObject, hash);
			
			
			leagueInfoText.text = Localizer.text("LEAGUE_TOURNAMENT_PROMOTION_" + (_currentLeagueIndex + 1));
		}
		else if (position >= 16 && _currentLeagueIndex > 0)
		{
			--_currentLeagueIndex;
			
			demoteArrow.SetActive(true);
			var hash = iTween.Hash("easeType", iTween.EaseType.easeOutSine, "y", -10f, "time", .75f, "islocal", true, "looptype", iTween.LoopType.loop);
			iTween.MoveTo(demoteArrow.gameObject, hash);
			
			leagueInfoText.text = Localizer.text("LEAGUE_TOURNAMENT_DEMOTED_" + (_currentLeagueIndex + 1));
		}
		else
		{
			leagueInfoText.text = Localizer.text("LEAGUE_TOURNAMENT_NAME_" + (_currentLeagueIndex + 1));
		}
		// The bar colour comes from the league after the change.
		leagueInfoBar.color = leaguesInfo[_currentLeagueIndex].leaugeColor;
	}

	/// <summary>
	/// Saves the adjusted index for this event type and level, so the next tournament starts in the
	/// new league.
	/// </summary>
	private void leagueProgression()
	{
		GameData.Instance.setTournamentLeagueIndex(_tournamentMessage.tcfg.eventType, _tournamentMessage.tcfg.eventLevel - 1, _currentLeagueIndex);
	}

	/// <summary>
	/// RankPointsHandler first gets the before value in slot 0 and the after value in slot 1, and
	/// only then are the points added. isShown becomes true only if the level rose, and while it is
	/// true claimReward returns early.
	/// </summary>
	private void addRankPoints()
	{
		var rankPointsHandler = FindObjectOfType<RankPointsHandler>();
		rankPointsHandler.setRankPoints(GameData.Instance.getPlayerRankLevel(), GameData.Instance.getPlayerRankPoints(), 0);
		rankPointsHandler.setRankPoints(GameData.Instance.getPlayerRankLevel(), GameData.Instance.getPlayerRankPoints() + _playerReward.rankPoints, 1);
		var rank = GameData.Instance.getPlayerRankLevel();
		GameData.Instance.addPlayerRankPoints(_playerReward.rankPoints);
		RankUpRewardPanel.isShown = GameData.Instance.getPlayerRankLevel() > rank;
	}

	/// <summary>
	/// The button is disabled, and the message removal is saved, before currency is granted. The
	/// analytics source label defaults to "Tournament" for event types other than BOSSFIGHT and
	/// HORDE.
	/// </summary>
	public void claimReward()
	{
		if (RankUpRewardPanel.isShown)
			return;

		
		claimButton.GetComponent<Button>().interactable = false;
		
		GameData.Instance.RemoveTournamentMessages(_tournamentMessage.tid);
		GameData.Instance.clearLastLiveEventTournamentsResults();

		GameData.Instance.savePlayerData();
		
		string analytics = "Tournament";
		switch (_tournamentMessage.tcfg.eventType) {
			case "BOSSFIGHT": analytics = "BossFightTournament"; break;
			case "HORDE": analytics = "HordeTournament"; break;
		}
		
		switch (_playerReward.reward.rewardType)
		{
			case RewardType.REWARD_GEMS:
				GameData.Instance.addGems(_playerReward.reward.amount, analytics, true);
				break;
			case RewardType.REWARD_COINS:
				GameData.Instance.addCoins(_playerReward.reward.amount, analytics, true);
				break;
		}
		
		// For a chest, claimCompleted is deferred until the panel's continue button is pressed.
		// Other types run it at once. leagueProgression and the analytics event run right away in
		// both cases.
		if (_playerReward.reward.rewardType == RewardType.REWARD_CHEST)
		{
			ChestOpeningPanelHandler panel = ShopManager.Instance.ChestOpeningPanel;
			panel.ChestsConfigs = new System.Collections.Generic.List<TokenCurrencyChest>() { Resources.Load<TokenCurrencyChest>(_playerReward.reward.getChestFilename()) };
			panel.SendPurchaseAnalytics = false;
			panel.ContinueButtonAction = claimCompleted;
			panel.gameObject.SetActive(true);
		}
		else
		{
			claimCompleted();
		}


		leagueProgression();
		sendTournamentEndEvent();
	}

	private void claimCompleted()
	{
		addRankPoints();

		// Only a HORDE first place counts toward the first-place trophy list.
		if (_tournamentMessage.bp == 0 && _tournamentMessage.tcfg.eventType == "HORDE")
		{
			GameData.Instance.increaseTournament1stPlaceCount();
			TrophiesManager.SetListTrophyProgress(GameData.Instance.getTrophies().BeFirstInHordeTrophies, GameData.Instance.getTournament1stPlaceCount());
		}

		// Every top-three place (bp 0, 1 or 2) registers the achievement offer.
		if (_tournamentMessage.bp < 3)
		{
			GameData.Instance.RegisterAchievementForOffer("AchievementOfferEventTop3");
		}

		if (OnNeedRefresh != null)
			OnNeedRefresh(tileIndex);
	}

	/// <summary>
	/// Turns the camera off and destroys the spawned objects. The references are nulled so that a
	/// later OnEnable builds them again.
	/// </summary>
	public void HandleDestroy()
	{
		if (cameraObject)
		{
			cameraObject.gameObject.SetActive(false);
			cameraObject = null;
		}

		if (_environmentObject != null)
		{
			Destroy(_environmentObject);
			_environmentObject = null;
		}

		if (_enemiesObject != null)
		{
			Destroy(_enemiesObject);
			_enemiesObject = null;
		}
	}

	public void OnDestroy()
	{
		if (_environmentObject != null)
		{
			Destroy(_environmentObject);
		}

		if (_enemiesObject != null)
		{
			Destroy(_enemiesObject);
		}
	}

	/// <summary>
	/// Does nothing before the first setTournamentResult. If either spawned object is missing, the
	/// background is rebuilt; otherwise the existing objects are just switched back on.
	/// </summary>
	public void OnEnable()
	{
		if (_tournamentMessage == null)
		{
			return;
		}

		if (_environmentObject == null || _enemiesObject == null)
		{
			StartCoroutine(setEnvironmentBackground(false));
		}
		else
		{
			if (cameraObject)
			{
				cameraObject.gameObject.SetActive(true);
			}
			if (_environmentObject != null)
			{
				_environmentObject.SetActive(true);
			}

			if (_enemiesObject != null)
			{
				_enemiesObject.SetActive(true);
			}
		}

	}

	/// <summary>
	/// Hides the camera and the spawned objects without destroying them, so OnEnable can reuse
	/// them.
	/// </summary>
	public void OnDisable()
	{
		if (cameraObject)
		{
			cameraObject.gameObject.SetActive(false);
		}

		if (_environmentObject != null)
		{
			_environmentObject.SetActive(false);
		}

		if (_enemiesObject != null)
		{
			_enemiesObject.SetActive(false);
		}
	}

	/// <summary>
	/// While a bot search is running, the claim button is greyed out and made non-interactable.
	/// Both are restored when the search ends.
	/// </summary>
	public void OnSearchForBots(bool isSearching)
	{
		if (isSearching)
		{
			claimBackgroundImage.color = DisabledButtonBackgroundColor;
			claimForegroundImage.color = DisabledButtonForegroundColor;

			claimButton.GetComponent<Button>().interactable = false;
		}
		else
		{
			claimBackgroundImage.color = EnableButtonBackgroundColor;
			claimForegroundImage.color = EnabledButtonForegroundColor;

			claimButton.GetComponent<Button>().interactable = true;
		}
	}


	private void Awake()
	{
		LiveEventsAllBackgroundsHandlerRef = FindObjectOfType<LiveEventsAllBackgroundsHandler>() as LiveEventsAllBackgroundsHandler;
	}
}
