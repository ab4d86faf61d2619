/*
 * Runs one live-event tile in a scrolling list. SetEvent stores the event, loads the first named
 * reward chest and sets up the texts, play button, unlock requirements and background. The
 * background is either a render-texture camera with asynchronously loaded environment and enemy
 * prefabs, or a leaderboard panel once the event is finished. While the tile is enabled, a
 * coroutine updates the countdown and play button every half second; after the end timestamp it
 * tears down its scene objects and asks its owner to rebuild it through OnNeedRefresh. The static
 * searchingTile is shared by every tile, so while one tile is searching the others grey out their
 * buttons and pass Play clicks to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base tile component; subclasses override the virtual hooks and use the ghost-name, player-spawn
/// and global-score helpers at the end. Most fields are wired in the inspector. PlayButtonTexts
/// needs at least three entries: index 0 is the free play label, 1 is the label with a fee, and 2
/// is the countdown, cancel or disabled label.
/// </summary>
public class LiveEventsTileHandler : MonoBehaviour
{
	[Header("Text Elements Settings")]
	public Text TypeTitleText;
	public Text ChestNameText;
	public Text DamageBonusesText;

	[Header("Play Button Settings")]
	public Canvas PlayButtonCanvas;
	public GameObject PlayButton;
	public Image PlayButtonBackgroundColorImage;
	public Image PlayButtonTopColorImage;

	public Color ActiveButtonBackgroundColor;
	public Color ActiveButtonForegroundColor;
	public Color DisabledButtonBackgroundColor;
	public Color DisabledButtonForegroundColor;
	public Color SearchButtonBackgroundColor;
	public Color SearchButtonForegroundColor;

	public DisableableButton DisablealbeButtonHandler;

	[Tooltip("Reference Play Text Elememt for Button With Cost and with No cost situtation")]
	public Text[] PlayButtonTexts;

	public Text PlayButtonEntryFeeText;

	public Text PlayButtonTimerText;

	public Image PlayButtonEntryFeeCurrencyImage;

	public LiveEventsInfoPanelHandler InfoPanel;

	[Header("Requirements Elements")]
	[Tooltip("In case we want not to show the panel at all")]
	public bool DoNotShowRequirementsPanel = false;

	public GameObject RequirementIconRootRef;

	public Image RequirementIconImageRef;

	public Image RequirementIconBackgroundImageRef;

	public Text RequirementTextLine1Ref;

	public Text RequirementTextLine2Ref;

	public Text RequirementTextLine3Ref;


	public Color RequirementLevelColor;



	[Header("Panels")]
	public GameObject RequirementsPanelRoot;

	public GameObject RewardsPanelRoot;

	public GameObject LeaderboardsHoverInfoTextRef;

	public RewardProgressBar RewardProgressBarHandler;

	public GameObject LeaderboardsWrapper;
	
	
	[Header("Background Scene Elements")]
	public RawImage BackgroundRawImageTextureRef;

	[Header("Other")]
	public GameObject InfoButton;

	public Text[] RewardRankPoints;

	public GameObject LeaderboardsPrefab;

	/// <summary>
	/// Shared by all instances. It is set and cleared by OnSearchingStateChange, and it is also
	/// cleared when any tile is destroyed.
	/// </summary>
	protected static LiveEventsTileHandler searchingTile;

	protected LiveEvent _liveEvent;

	protected DelayedButton PlayButtonHandler;

	/// <summary>
	/// Starts at 0 and is set to 1 by SetUpTileComponents when the event has an entry fee. It picks
	/// which PlayButtonTexts entry is shown while the button is active.
	/// </summary>
	private int CurrentlyActiveButtonIndex ;

	protected LeaderboardHandler leaderboardsPanel;

	/// <summary>
	/// Receives the tileIndex given to SetEvent, so the owner knows which tile to rebuild.
	/// </summary>
	public delegate void NeedRefreshDelegate(int index);

	private bool InfoPanelIsOpen = false;

	public LiveEventsPanelHandler LiveEventsPanelHandlerReference;

	public ScrollRectExtended LeaderboardLocalScrollRectExtendedRef;

	public ScrollRectExtended LeaderboardGlobalScrollRectExtendedRef;

	protected TokenCurrencyChest RewardChest = null;

	protected int ChestIndex = 0;

	/// <summary>
	/// Set only when this tile opened the shared info panel. OnDisable and HandleDestroy use it to
	/// decide whether to close that panel.
	/// </summary>
	private LiveEventsInfoPanelHandler MyInfoPanelRef ;

	protected LiveEventsAllBackgroundsHandler LiveEventsAllBackgroundsHandlerRef;

	protected bool RequirementsWasMet;

	protected LiveEventsBackgroundHandler LiveEventsBackgroundHandlerRef;

	private GameObject EnvironmentObject;

	protected GameObject EnemiesObject;

	private GameObject CameraObject;

	/// <summary>
	/// A value of -1 means the event level picks the background and map config. Any other value
	/// picks Backgrounds[value] and a config file numbered value+1; for example, 0 loads the one
	/// ending in "01".
	/// </summary>
	public int AdditionalRenderTextureIndexToUse = -1;

	private bool IsToBeDestroyed;

	/// <summary>
	/// Copied from the SetUpTileComponents argument so that the later OnEnable calls to
	/// SetUpCameraAndBackground keep the same choice.
	/// </summary>
	private bool DoNotCheckLiveEventsCompletionStatusForCamera;

	public GameObject LoadingIndicator;

	/// <summary>
	/// Stays false until the first SetUpTileComponents call, so OnEnable does not build a
	/// background for a tile that has no event yet.
	/// </summary>
	private bool isSetup;


	/// <summary>
	/// One yield instruction object, reused on every TimerUpdate iteration.
	/// </summary>
	private WaitForSeconds timerUpdateWait = new WaitForSeconds(0.5f);
	public NeedRefreshDelegate OnNeedRefresh;
	/// <summary>
	/// Makes RefreshTile fire only once, until SetEvent clears the flag for the next event.
	/// </summary>
	bool isWaitingForRefresh;

	
	int tileIndex;
	public Text leagueTypeText;
	public Image leagueColorImage;
	public Color[] leagueColor;

	public bool GetIsToBeDestroyed()
	{
		return IsToBeDestroyed;
	}

	public void Awake()
	{
		// If the scene has no backgrounds handler, SetUpCameraAndBackground skips all camera,
		// leaderboard and environment setup.
		LiveEventsAllBackgroundsHandlerRef = FindObjectOfType<LiveEventsAllBackgroundsHandler>();
	}

	protected virtual void ActivateLeaderboards()
	{
		// The panel is created once and reused on later calls. Making it the first sibling draws
		// it behind the wrapper's other children.
		if (leaderboardsPanel == null)
		{
			GameObject myControlsPrefab = Instantiate(LeaderboardsPrefab, LeaderboardsWrapper.transform);

			leaderboardsPanel = myControlsPrefab.GetComponent<LeaderboardHandler>();
			
			myControlsPrefab.transform.SetAsFirstSibling();
			
			// Both leaderboard lists get a reference to the ScrollRect above the tile container,
			// and their own horizontal scrolling is turned off.
			leaderboardsPanel.GlobalScrollRectExtended.PreventHorizontalScrolling = true;
			leaderboardsPanel.GlobalScrollRectExtended.SetHorizontalScrollingSrollRectReference(LiveEventsPanelHandlerReference.tileContainer.GetComponentInParent<ScrollRect>());
			
			leaderboardsPanel.LocalScrollRectExtended.PreventHorizontalScrolling = true;
			leaderboardsPanel.LocalScrollRectExtended.SetHorizontalScrollingSrollRectReference(LiveEventsPanelHandlerReference.tileContainer.GetComponentInParent<ScrollRect>());
		}
	}

	public virtual void SetEvent(LiveEvent liveEvent, LiveEventsPanelHandler LiveEventsPanelHandlerReferenceToSet, int inIndex)
	{
		// Clears the flags so a tile reused for a new event can refresh and be destroyed again.
		isWaitingForRefresh = false;
		IsToBeDestroyed = false;
		
		
		_liveEvent = liveEvent;
		tileIndex = inIndex;

		LiveEventsPanelHandlerReference = LiveEventsPanelHandlerReferenceToSet;

		// Takes the first reward with a non-empty chestName. If no reward has one, RewardChest
		// keeps its earlier value, yet SetupChest still reads its name.
		foreach (var EventRewards in _liveEvent.rewards)
		{
			if (EventRewards.chestName.Length > 0)
			{
				RewardChest = Resources.Load<TokenCurrencyChest>("Config/TokenCurrencyChests/" + EventRewards.chestName);

				break;
			}
		}

		// The order matters. The chest is set up before the components, and
		// UpdateTimerAndPlayButtonActivity runs at once so the button is right before the first
		// timer tick.
		SetupChest();

		SetUpTileComponents();
		ShowRewards();

		UpdateTimerAndPlayButtonActivity();
		// Stops any search coroutine a subclass started for an earlier event.
		if (searchCoroutineHandler != null)
		{
			StopCoroutine(searchCoroutineHandler);
		}
	}

	protected virtual void SetupChest()
	{
		// The index returned by the switcher is passed on to the info panel in ClickInfo.
		ChestIndex = LiveEventsPanelHandlerReference.ChestsSwitcherHandler.SetChestByName(RewardChest.name, true);
	}

	protected virtual void SetUpTileComponents(bool DoNotCheckLiveEventsCompletionStatus = false)
	{
	

		if (TypeTitleText)
		{
			TypeTitleText.text = _liveEvent.eventType ;
		}

		// The league index is used twice: as a 1-based localisation key (index 0 gives
		// LEAGUE_TOURNAMENT_NAME_1) and as a leagueColor index, so leagueColor needs one colour
		// per league.
		int leagueIndex = GameData.Instance.getTournamentLeagueIndex(_liveEvent.eventType, _liveEvent.eventLevel); 
		leagueTypeText.text = Localizer.text(string.Format("LEAGUE_TOURNAMENT_NAME_{0}", leagueIndex+1));;
		leagueColorImage.color = leagueColor[leagueIndex];

		// Hides every label and resets its text, then shows only the one at
		// CurrentlyActiveButtonIndex.
		for (int i = 0; i < PlayButtonTexts.Length; i++)
		{
			PlayButtonTexts[i].gameObject.SetActive(false);
			PlayButtonTexts[i].text = Localizer.text("LIVE_EVENTS_TILE_PLAY");
		}
		// With a fee, the fee label becomes active and gets the coins or gems sprite. Any other
		// currency leaves the sprite as it was.
		if (_liveEvent.entranceFeeCost > 0)
		{
			CurrentlyActiveButtonIndex = 1;

			PlayButtonEntryFeeText.text = string.Format(Localizer.text("LIVE_EVENTS_TILE_ENTRY_FEE"),_liveEvent.entranceFeeCost);

			if (_liveEvent.entranceFeeCurrency == GameCurrency.COINS)
			{
				PlayButtonEntryFeeCurrencyImage.sprite = LiveEventsPanelHandlerReference.CoinsCurrencySprite;
			}
			else if (_liveEvent.entranceFeeCurrency == GameCurrency.GEMS)
			{
				PlayButtonEntryFeeCurrencyImage.sprite = LiveEventsPanelHandlerReference.GemsCurrencySprite;
			}
		}
		
		// Guards against an index beyond the array.
		if (CurrentlyActiveButtonIndex < PlayButtonTexts.Length)
		{
			PlayButtonTexts[CurrentlyActiveButtonIndex].gameObject.SetActive(true);
		}
		
		DoNotCheckLiveEventsCompletionStatusForCamera = DoNotCheckLiveEventsCompletionStatus;
		
		// Requirements must be worked out before the background, because SetUpCameraAndBackground
		// branches on RequirementsWasMet.
		SetUpUnlockRequirements();
		
		SetUpCameraAndBackground();

		isSetup = true;
	}
	protected virtual void SetUpUnlockRequirements()
	{
		// When the panel is turned off, the requirements count as met and the panel root, if any,
		// is hidden.
		if (DoNotShowRequirementsPanel)
		{
			RequirementsWasMet = true;
			if (RequirementsPanelRoot != null)
			{
				RequirementsPanelRoot.SetActive(!RequirementsWasMet);
			}

			return;
		}
		
		RequirementIconRootRef.SetActive(false);
		if (RequirementTextLine3Ref != null)
		{
			RequirementTextLine3Ref.text = string.Empty;
		}

		RequirementsWasMet = true;
		// Only the weapon requirement is checked. RequirementsWasMet starts true, so the condition
		// below reduces to whether the weapon requirement is met.
		bool MetWeaponRequirements = LiveEventsController.Instance.isWeaponRequirementsMet(_liveEvent);

		if (RequirementsWasMet && MetWeaponRequirements == false)
		{
			RequirementsWasMet = false;
			// The first upgrade skill of the required weapon supplies the icon and the name shown.
			WeaponSpecs RequiredWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(_liveEvent.requiredWeaponId);
			string RequiredWeaponSpecsItemName = RequiredWeaponSpecs.WeaponUpgradeSkills[0].GetName();
			RequirementIconRootRef.SetActive(true);
			RequirementIconImageRef.sprite = RequiredWeaponSpecs.WeaponUpgradeSkills[0].Icon;
			RequirementTextLine1Ref.text = RequiredWeaponSpecs.WeaponUpgradeSkills[0].GetName();
			if (_liveEvent.requiredWeaponLevel > 1)
			{
				RequirementTextLine2Ref.text = string.Format("{0} <color=#{1}>{2}</color>", Localizer.text("LEVEL_PREFIX"), ColorUtility.ToHtmlStringRGBA(RequirementLevelColor), _liveEvent.requiredWeaponLevel);
				if (RequirementTextLine3Ref != null)
				{
					RequirementTextLine3Ref.text = string.Empty;
				}

			}
			else
			{
				RequirementTextLine2Ref.text = Localizer.text("HORDE_SEASON_END_WEAPON_UNLOCKED");
				if (RequirementTextLine3Ref != null)
				{
					RequirementTextLine3Ref.text = string.Empty;
				}
			} 
		}
		
		// Unlike the early-return branch, this line expects RequirementsPanelRoot to be assigned.
		RequirementsPanelRoot.SetActive(!RequirementsWasMet);


	}
	public virtual void ClickPlay()
	{
		// Play clicks are ignored while the rank-up panel is shown.
		if (RankUpRewardPanel.isShown)
		{
			return;
		}
		
		// While another tile is searching, the click is handed to that tile, so the press acts on
		// it rather than on this one.
		if (searchingTile != null && searchingTile != this)
		{
			searchingTile.ClickPlay();
			return;
		}

		AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);

		// With a fee, the shared popup is shown and given the event and this tile. Without a fee,
		// the event starts at once.
		if (_liveEvent.entranceFeeCost > 0)
		{
			LiveEventsPanelHandlerReference.EntranceFeePopup.gameObject.SetActive(true);
			LiveEventsPanelHandlerReference.EntranceFeePopup.Setup(_liveEvent, this);
		}
		else
		{
			PlayLiveEvent();
		}
	}
	public virtual void PlayLiveEvent()
	{
		LiveEventsController.Instance.playLiveEvent(_liveEvent);
	}
	

	public virtual void ClickInfo()
	{
		// Only one info panel exists across all tiles, held by the panel handler's
		// CurrentInfoPanel. A click does nothing while one is open.
		if (LiveEventsPanelHandlerReference.CurrentInfoPanel == null)
		{
			AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
			LiveEventsPanelHandlerReference.CurrentInfoPanel = Instantiate(InfoPanel, LiveEventsPanelHandlerReference.MainCanvas.transform);

			LiveEventsPanelHandlerReference.CurrentInfoPanel.SetEvent(_liveEvent, LiveEventsPanelHandlerReference,  this,
				RewardChest , ChestIndex);
			MyInfoPanelRef = LiveEventsPanelHandlerReference.CurrentInfoPanel;
		}

	}

	public void SetButtonsID(int buttonId)
	{

	}
	/// <summary>
	/// The timer runs only when a PlayButton is assigned. A tile that was already set up rebuilds
	/// its background when re-enabled. The leaderboard fetch state is reset so
	/// RequestTopGlobalScores starts again from the player's own score.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (PlayButton != null)
		{
			if (PlayButtonHandler == null)
			{
				PlayButtonHandler = PlayButton.GetComponent<DelayedButton>();
			}

			timerCoroutineHandler = StartCoroutine(TimerUpdate());
		}
		if (isSetup)
		{
			SetUpCameraAndBackground();
		}

		playerGlobalPosition = -1;
		playerResultFetched = false;
		globalPlayersResultFetched = false;
	}

	/// <summary>
	/// The environment and enemies are hidden, not destroyed. SetupEnvironmentBackgroundRoutine
	/// reactivates them when both still exist, so a re-enabled tile skips reloading.
	/// </summary>
	protected virtual void OnDisable()
	{
		// The running timer, not a new enumerator.
		if (timerCoroutineHandler != null)
			StopCoroutine(timerCoroutineHandler);

		if (EnvironmentObject != null)
		{
			EnvironmentObject.SetActive(false);
		}

		if (EnemiesObject != null)
		{
			EnemiesObject.SetActive(false);
		}
		
		if (CameraObject != null)
		{
			SetObjectActive(CameraObject, false);
		}

		// Closes the shared info panel if this tile opened it. MyInfoPanelRef is not cleared here.
		if (MyInfoPanelRef != null)
		{
			Destroy(LiveEventsPanelHandlerReference.CurrentInfoPanel.gameObject);
		}

		// Stops an environment load that is still running.
		if (enviroCoroutineHandler != null)
		{
			StopCoroutine(enviroCoroutineHandler);
		}
		

	}

	public void OnDestroy()
	{
		HandleDestroy();
		// Clears the shared searching tile whenever any tile is destroyed, not only the searching
		// one.
		searchingTile = null;
	}

	/// <summary>
	/// Destroys the tile's instantiated scene objects and closes its info panel. The camera belongs
	/// to a shared background, so it is only deactivated. Each reference is nulled, so a second
	/// call does nothing.
	/// </summary>
	public void HandleDestroy()
	{
		if (EnvironmentObject != null)
		{
			Destroy(EnvironmentObject);
			EnvironmentObject = null;
		}

		if (EnemiesObject != null)
		{
			Destroy(EnemiesObject);
			EnemiesObject = null;
		}

		if (MyInfoPanelRef != null)
		{
			Destroy(LiveEventsPanelHandlerReference.CurrentInfoPanel.gameObject);
			MyInfoPanelRef = null;
		}

		if (CameraObject != null)
		{
			SetObjectActive(CameraObject, false);
			CameraObject = null;
		}
		
	}

	/// <summary>
	/// Runs once per event, because of isWaitingForRefresh. It releases the scene objects before
	/// telling the owner which tile index to rebuild, then stops any search coroutine.
	/// </summary>
	protected void RefreshTile()
	{
		if (isWaitingForRefresh == true)
		{
			return;
		}
		isWaitingForRefresh = true;
		HandleDestroy();
		
		if (OnNeedRefresh != null)
			OnNeedRefresh(tileIndex);
		if (searchCoroutineHandler != null)
		{
			StopCoroutine(searchCoroutineHandler);
		}

	}
	
	/// <summary>
	/// Unity destroys the object at the end of the frame. The flag, read through
	/// GetIsToBeDestroyed, marks the pending destruction in the meantime.
	/// </summary>
	public void DestroyTile()
	{
		IsToBeDestroyed = true;
		Destroy(gameObject);
	}

	/// <summary>
	/// Updates at once and then every half second, until OnDisable stops it.
	/// </summary>
	private IEnumerator TimerUpdate()
	{
		while (true)
		{
			UpdateTimerAndPlayButtonActivity();

			yield return timerUpdateWait;
		}
	}

	/// <summary>
	/// Does nothing before SetEvent. Before the start, the label counts down to the start; for
	/// example, start 1000 and now 940 passes 60 seconds to the formatter. Between start and end,
	/// it counts down to the end and the button may activate. After the end, it requests messages
	/// and refreshes the tile.
	/// </summary>
	protected virtual void UpdateTimerAndPlayButtonActivity()
	{
		if (_liveEvent == null)
		{
			return;
		}

		long CurrentTimeStamp = global::Utils.getSystemTimestamp();

		if (CurrentTimeStamp < _liveEvent.endTimestamp)
		{
			if (PlayButton != null)
			{
				if (CurrentTimeStamp < _liveEvent.startTimestamp)
				{
					PlayButtonTimerText.text =string.Format("{0} {1}",Localizer.text("LIVE_EVENTS_TILE_STARTS_IN"),global::Utils.timeInSecondsToDHMS(_liveEvent.startTimestamp - CurrentTimeStamp));
					UpdatePlayButtonActivityAndTexts(false);
				}
				else
				{
					PlayButtonTimerText.text = string.Format(Localizer.text("LIVE_EVENTS_TILE_ENDS_IN"),global::Utils.timeInSecondsToDHMS(_liveEvent.endTimestamp - CurrentTimeStamp));
					UpdatePlayButtonActivityAndTexts(true);
				}
			}

			// Runs after UpdatePlayButtonActivityAndTexts, so while any tile is searching these
			// disabled colours override what that call set.
			if (searchingTile != null)
			{
				PlayButtonBackgroundColorImage.color = DisabledButtonBackgroundColor;
				PlayButtonTopColorImage.color = DisabledButtonForegroundColor;
				PlayButtonHandler.interactable = false;
			}

		}
		else
		{
			SWIMManager.RequestGetMessages();
			
			RefreshTile();
			
		}
	}
	protected virtual void  UpdatePlayButtonActivityAndTexts(bool isActive)
	{
		// Leaves the button unchanged until GameData exists.
		if (GameData.Instance == null)
		{
			return;
		}

		// The button is active only when the event has started and the requirements are met. Label
		// 2 is hidden in that case.
		if (isActive && RequirementsWasMet)
		{
			PlayButtonTexts[CurrentlyActiveButtonIndex].gameObject.SetActive(true);
		
			PlayButtonBackgroundColorImage.color = ActiveButtonBackgroundColor;
			PlayButtonTopColorImage.color = ActiveButtonForegroundColor;
			PlayButtonHandler.interactable = true;
			DisablealbeButtonHandler.SetState(true);
			PlayButtonTexts[CurrentlyActiveButtonIndex].text = Localizer.text("LIVE_EVENTS_TILE_PLAY");
			PlayButtonTexts[2].gameObject.SetActive(false);
		}
		else
		{
			// Disabled state: label 2 shows either the start countdown, when requirements are met,
			// or the plain play text on a disabled button, when they are not.
			PlayButtonTexts[0].gameObject.SetActive(false);
			PlayButtonTexts[1].gameObject.SetActive(false);
			PlayButtonTexts[2].gameObject.SetActive(true);
			
			PlayButtonBackgroundColorImage.color = DisabledButtonBackgroundColor;
			PlayButtonTopColorImage.color = DisabledButtonForegroundColor;
			PlayButtonHandler.interactable = false;
			DisablealbeButtonHandler.SetState(false);
			if (RequirementsWasMet)
			{

				PlayButtonTexts[2].text = string.Format("{0} {1}",Localizer.text("LIVE_EVENTS_TILE_STARTS_IN"),global::Utils.timeInSecondsToDHMS(_liveEvent.startTimestamp - global::Utils.getSystemTimestamp()));

			}
			else
			{
				PlayButtonTexts[2].text = Localizer.text("LIVE_EVENTS_TILE_PLAY");
			}

		}
	}

	/// <summary>
	/// The background comes from the event level, or from AdditionalRenderTextureIndexToUse. There
	/// are three outcomes: not finished and requirements unmet shows only the camera; not finished
	/// and met also shows the hover info text; finished turns the camera off and shows leaderboards
	/// instead.
	/// </summary>
	private void SetUpCameraAndBackground()
	{
		if (LiveEventsAllBackgroundsHandlerRef != null)
		{
			if (AdditionalRenderTextureIndexToUse == -1)
			{
				LiveEventsBackgroundHandlerRef = LiveEventsAllBackgroundsHandlerRef.Backgrounds[_liveEvent.eventLevel].GetComponent<LiveEventsBackgroundHandler>();
			}
			else
			{
				LiveEventsBackgroundHandlerRef = LiveEventsAllBackgroundsHandlerRef.Backgrounds[AdditionalRenderTextureIndexToUse].GetComponent<LiveEventsBackgroundHandler>();
			}

			bool IsLiveEventCompleted = GameData.Instance.isLiveEventFinished(_liveEvent.tournamentId);

			if (DoNotCheckLiveEventsCompletionStatusForCamera)
			{
				// Forces the not-finished branches, so the camera view is shown even for a
				// completed event.
				IsLiveEventCompleted = false;
			}
			
			CameraObject = LiveEventsBackgroundHandlerRef.NoLeaderboardsCameraObject;

			if (!IsLiveEventCompleted && !RequirementsWasMet)
			{
				SetObjectActive(CameraObject, true);
			}
			else if (!IsLiveEventCompleted && RequirementsWasMet)
			{
				SetObjectActive(LeaderboardsHoverInfoTextRef, true);
				SetObjectActive(CameraObject, true);
			}
			else
			{
				if (LeaderboardsPrefab != null)
				{
					SetObjectActive(LeaderboardsWrapper, true);
					
					ActivateLeaderboards();
					
					SetObjectActive(leaderboardsPanel.gameObject, true);
					leaderboardsPanel.SetDisableByTile(false);
					InitializeLeaderboards();
				}
				SetObjectActive(CameraObject, false);
			}
			
			
			// The raw image shows the camera's render texture. With the camera off, the raw image
			// is hidden.
			if (CameraObject.activeSelf)
			{
				BackgroundRawImageTextureRef.texture = CameraObject.GetComponent<Camera>().targetTexture;
			}
			else
			{
				BackgroundRawImageTextureRef.gameObject.SetActive(false);
			}

			// Must run after the camera is chosen, since the routine exits early when CameraObject
			// is inactive.
			SetUpEnvironmentBackground();
		}
	}

	private void ShowLoadingIndicator()
	{
		if (LoadingIndicator != null)
		{
			LoadingIndicator.SetActive(true);
		}
	}
	protected virtual void HideLoadingIndicator()
	{
		if (LoadingIndicator != null)
		{
			LoadingIndicator.SetActive(false);
		}
	}

	/// <summary>
	/// Exits when there is no camera view to fill. If both objects already exist, it just
	/// reactivates them. Otherwise it resolves prefab paths from the event type, loads them and
	/// instantiates them under the background's scene root.
	/// </summary>
	private IEnumerator SetupEnvironmentBackgroundRoutine()
	{
		if (CameraObject.activeSelf == false)
		{
			HideLoadingIndicator();
			enviroCoroutineHandler = null;
			yield break;
		}

		if (EnvironmentObject != null && EnemiesObject != null)
		{
			EnvironmentObject.SetActive(true);
			EnemiesObject.SetActive(true);
			enviroCoroutineHandler = null;
			yield break;
		}

		ShowLoadingIndicator();

		string enviroPrefabPath = "";
		string enemiesPrefabPath = "";

		PlanetIds PlanetTypeId = PlanetIds.PLANET_RANDOM;

		// HORDE configs give both the environment and enemies paths. BOSSFIGHT takes enemies from
		// a per-level path list and leaves the environment to the planet lookup below. COOP and
		// every other type use the per-level custom arrays only when they are long enough.
		if (_liveEvent.eventType == "HORDE")
		{
			HordeLevelConfig HordeConfig;
			if (AdditionalRenderTextureIndexToUse == -1)
			{

				HordeConfig = Resources.Load<HordeLevelConfig>(_liveEvent.mapConfig);
			}
			else
			{
				HordeConfig = Resources.Load<HordeLevelConfig>("Config/LiveEvents/Horde/HordeMapConfig0" + (AdditionalRenderTextureIndexToUse+1));
			}
			
			PlanetTypeId = HordeConfig.planetTypeId;

			enviroPrefabPath = HordeConfig.hordeTileEnviroPrefab;
			enemiesPrefabPath = HordeConfig.hordeTileEnemiesPrefab;
		}
		else if (_liveEvent.eventType == "BOSSFIGHT")
		{
			if (AdditionalRenderTextureIndexToUse == -1)
			{
				LiveEventLevelConfig BossFightConfig = Resources.Load<LiveEventLevelConfig>(_liveEvent.mapConfig);

				PlanetTypeId = BossFightConfig.planetTypeId;
				enemiesPrefabPath = LiveEventsPanelHandlerReference.LiveEventBossFightEnemiesForLevelPrefabPath[_liveEvent.eventLevel];

			}
			else
			{
				LiveEventLevelConfig BossFightConfig = Resources.Load<LiveEventLevelConfig>("Config/LiveEvents/BossFight/BossFightEventMapConfig0" + (AdditionalRenderTextureIndexToUse+1));
				PlanetTypeId = BossFightConfig.planetTypeId;
				
				enemiesPrefabPath = LiveEventsPanelHandlerReference.LiveEventBossFightEnemiesForLevelPrefabPath[AdditionalRenderTextureIndexToUse];

			}

		}
		else if (_liveEvent.eventType == "COOP")
		{
			CoopEventLevelConfig CoopConfig = Resources.Load<CoopEventLevelConfig>(_liveEvent.mapConfig);

			PlanetTypeId = CoopConfig.planetTypeId;
			
			if (LiveEventsPanelHandlerReference.LiveEventCustomEnemiesForLevelPrefabPath.Length > _liveEvent.eventLevel)
			{
				enemiesPrefabPath = LiveEventsPanelHandlerReference.LiveEventCustomEnemiesForLevelPrefabPath[_liveEvent.eventLevel];
			}

			if (LiveEventsPanelHandlerReference.LiveEventCustomEnvironments.Length > _liveEvent.eventLevel)
			{
				enviroPrefabPath = LiveEventsPanelHandlerReference.LiveEventCustomEnvironments[_liveEvent.eventLevel].EnvironmentPrefabPath;
			}
		}
		else
		{
			// Types other than HORDE, BOSSFIGHT and COOP stop with a warning when their level
			// config does not load. In that case the loading indicator is left as it is.
			LiveEventLevelConfig VersusConfig = Resources.Load<LiveEventLevelConfig>(_liveEvent.mapConfig);
			if (VersusConfig == null)
			{
				Debug.LogWarning("WRONG PATH TO LiveEventLevelConfig " + _liveEvent.mapConfig + " for event :" + _liveEvent.eventType);
				enviroCoroutineHandler = null;
				yield break;
			}
			PlanetTypeId = VersusConfig.planetTypeId;
			
			if (LiveEventsPanelHandlerReference.LiveEventCustomEnemiesForLevelPrefabPath.Length > _liveEvent.eventLevel)
			{
				enemiesPrefabPath = LiveEventsPanelHandlerReference.LiveEventCustomEnemiesForLevelPrefabPath[_liveEvent.eventLevel];
			}

			if (LiveEventsPanelHandlerReference.LiveEventCustomEnvironments.Length > _liveEvent.eventLevel)
			{
				enviroPrefabPath = LiveEventsPanelHandlerReference.LiveEventCustomEnvironments[_liveEvent.eventLevel].EnvironmentPrefabPath;
			}
		}

		// Fallback environment: the first config in the type's list whose PlanetId matches the
		// planet from the level config.
		if (enviroPrefabPath == "")
		{
			LiveEventHordeEnvironmentPrefabConfig[] EnvironmentPrefabsConfigs;
			
			if (_liveEvent.eventType == "HORDE")
			{
				EnvironmentPrefabsConfigs = LiveEventsPanelHandlerReference.LiveEventHordeEnvironments;
			}
			else if (_liveEvent.eventType == "BOSSFIGHT")
			{
				EnvironmentPrefabsConfigs = LiveEventsPanelHandlerReference.LiveEventBossFightEnvironments;
			}
			else
			{
				EnvironmentPrefabsConfigs = LiveEventsPanelHandlerReference.LiveEventCustomEnvironments;
			}
			
			
			foreach (var EnvironmentPrefabAsPlanet in EnvironmentPrefabsConfigs)
			{
				if (EnvironmentPrefabAsPlanet.PlanetId == PlanetTypeId)
				{
					enviroPrefabPath = EnvironmentPrefabAsPlanet.EnvironmentPrefabPath;
					break;
				}
			}
		}
		
		
		ResourceRequest EnvironmentAsyncObject = null;
		if (enviroPrefabPath != "")
		{
			EnvironmentAsyncObject = Resources.LoadAsync(enviroPrefabPath);

		}
		

		ResourceRequest EnemiesAsyncObject = null;
		if (enemiesPrefabPath != "")
		{
			EnemiesAsyncObject = Resources.LoadAsync(enemiesPrefabPath);
		}

		// Frames are yielded before instantiating only when both paths were set.
		if (enviroPrefabPath != "" && enemiesPrefabPath != "")
		{
			//Wait Until we have them all loaded
			while (!EnvironmentAsyncObject.isDone && !EnemiesAsyncObject.isDone)
			{
				yield return null;
			}
		}

		
		
		// Tiles with the same background share its scene root. If another tile has already filled
		// it, nothing is instantiated and unused assets are released instead.
		if (LiveEventsBackgroundHandlerRef.EnvironmentSceneRoot.transform.childCount == 0)
		{
			if (enviroPrefabPath != "")
			{
				EnvironmentObject = Instantiate(EnvironmentAsyncObject.asset, LiveEventsBackgroundHandlerRef.EnvironmentSceneRoot.transform) as GameObject;
				EnvironmentObject.SetActive(true);
			}

			//Enemies
			if (enemiesPrefabPath != "")
			{
				EnemiesObject = Instantiate(EnemiesAsyncObject.asset, LiveEventsBackgroundHandlerRef.EnvironmentSceneRoot.transform) as GameObject;
				EnemiesObject.SetActive(true);
			}
		}
		else
		{
			// If something already loaded, just make sure that we don't have multiple sets of environment + enemies active, unload memory asap:
			Resources.UnloadUnusedAssets();
		}
		

		HideLoadingIndicator();
		// Clearing the handle stops OnDisable from stopping a coroutine that has already finished.
		enviroCoroutineHandler = null;

	}

	protected Coroutine enviroCoroutineHandler;
	Coroutine timerCoroutineHandler;
	protected Coroutine searchCoroutineHandler;
	/// <summary>
	/// Unity can only start a coroutine on an active object. An inactive tile gets this call again
	/// from OnEnable once it is set up.
	/// </summary>
	private void SetUpEnvironmentBackground()
	{
		if (isActiveAndEnabled)
		{
			enviroCoroutineHandler = StartCoroutine(SetupEnvironmentBackgroundRoutine());
		}
	}

	/// <summary>
	/// Stays -1 until the player's global rank is known.
	/// </summary>
	int playerGlobalPosition = -1;

	private void GetLocalLeaderboardIdCompleted(bool success, int leaderboardId)
	{
		// Unity's overloaded null check is true after destruction, and a callback may arrive after
		// the tile is gone.
		if (this == null)
		{
			return;
		}
		// On failure or a non-positive id, it asks again after one second. On success, it hides
		// the throbber, passes both leaderboard ids, with a flag for VERSUS events, and reloads
		// the panel.
		if (!success || leaderboardId <= 0)
		{
			StartCoroutine(GetLocalLeaderboardId(1));
		}
		else
		{
			leaderboardsPanel.SetThrobberActive(false);
			leaderboardsPanel.SetGlobalLeaderboardId(_liveEvent.globalLeaderboardId, _liveEvent.eventType == "VERSUS");
			leaderboardsPanel.SetLocalLeaderboardId(leaderboardId, _liveEvent.eventType == "VERSUS");
			leaderboardsPanel.ResfreshLeaderboard();
		}
	}

	/// <summary>
	/// Uses real time, so the delay ignores Time.timeScale.
	/// </summary>
	private IEnumerator GetLocalLeaderboardId(float delay)
	{
		leaderboardsPanel.SetThrobberActive(true);
		yield return new WaitForSecondsRealtime(delay);
		LeaderboardController.Instance.GetLeaderboardId(_liveEvent.tournamentId, GetLocalLeaderboardIdCompleted);
	}

	/// <summary>
	/// The local board gets the league index and level first. Then the id request starts without
	/// delay.
	/// </summary>
	private void InitializeLeaderboards()
	{
		leaderboardsPanel.local.SetTournament(GameData.Instance.getTournamentLeagueIndex(_liveEvent.eventType, _liveEvent.eventLevel), _liveEvent.eventLevel);
		StartCoroutine(GetLocalLeaderboardId(0));
	}

	/// <summary>
	/// Overridable hooks; the base versions show nothing and return 0 or an empty string.
	/// </summary>
	protected virtual void ShowRewards()
	{
	}

	public virtual float GetProgress()
	{
		return 0;
	}

	/// <summary>
	/// SetActive that skips unassigned references.
	/// </summary>
	private void SetObjectActive (GameObject Obj, bool Set)
	{
		if (Obj != null)
		{
			Obj.SetActive(Set);
		}
	}

	public virtual string GetTittle(int eventLevel)
	{
		return string.Empty;
	}

	protected List<PlayerRecord> _playerRecords;
	protected List<SessionPlayerGhostData> playerGhosts = new List<SessionPlayerGhostData>();

	/// <summary>
	/// Seeds the shared random with a random int plus the time in milliseconds; for example, 100
	/// plus 2.5 s gives 2600. It generates a ghost for the player's level. Any fetched leaderboard
	/// records are lent as the name pool, and the config's name list is set to null afterwards.
	/// </summary>
	protected void SetGhostProfile(int index, MenuAIBotData botData, int teamID = -1)
	{
		uint seed = (uint) (UnityEngine.Random.Range(0, Int32.MaxValue) + Time.time * 1000);
		Utils.setRandomSeed(seed);

		var playerLevel = GameData.Instance.getPlayerLevel();

		GhostProfileConfig ghostConfig = LiveEventsController.Instance.getGhostProfile(playerLevel);

		if (_playerRecords != null)
		{
			ghostConfig.playersNames = _playerRecords;
		}


		SessionPlayerGhostData pgd = ghostConfig.generateGhostProfile(Utils.random(Int32.MaxValue));

		// The used names are every earlier ghost plus the player's name in the last slot; two
		// ghosts give an array of three. A clash makes ChangeName pick a replacement from that
		// list.
		string[] usedNames = new string[playerGhosts.Count + 1];
		// Add all ghosts
		for (int i = 0; i < playerGhosts.Count; i++)
		{
			usedNames[i] = playerGhosts[i].name;
		}

		// Add Player Name
		usedNames[usedNames.Length - 1] = GameData.Instance.getPlayerName();


		foreach (var cName in usedNames)
		{
			if (cName == pgd.name)
			{
				pgd.name = ghostConfig.ChangeName(usedNames);
			}
		}

		// teamID defaults to -1. The ghost is stored so later calls avoid its name, and its name,
		// level and class are copied to the bot data.
		pgd.teamID = teamID;

		playerGhosts.Add(pgd);

		botData.botName = pgd.name;
		botData.botLevel = pgd.level;
		botData.botClassType = (int) pgd.playerClass;

		ghostConfig.playersNames = null;
	}

	/// <summary>
	/// Switches the button to the search colours on label 2. The cancel text is set only when
	/// requirements are met. Interactability is not changed here.
	/// </summary>
	protected void SetSearchButton()
	{
		PlayButtonTexts[0].gameObject.SetActive(false);
		PlayButtonTexts[1].gameObject.SetActive(false);
		PlayButtonTexts[2].gameObject.SetActive(true);

		PlayButtonBackgroundColorImage.color = SearchButtonBackgroundColor;
		PlayButtonTopColorImage.color = SearchButtonForegroundColor;

		if (RequirementsWasMet)
		{
			PlayButtonTexts[2].text = Localizer.text("LIVE_EVENTS_POPUP_CANCEL");
		}
	}

	/// <summary>
	/// Sets or clears the shared searching tile. It then notifies the handler given through
	/// SetLiveEventsPanelHandler, which must be called first; it is a separate field from
	/// LiveEventsPanelHandlerReference.
	/// </summary>
	protected void OnSearchingStateChange(bool searchState)
	{
		if (searchState)
		{
			searchingTile = this;
		}
		else
		{
			searchingTile = null;
		}

		_eventsPanelHandler.OnSearchStateChange(searchState);
	}

	protected LiveEventsPanelHandler _eventsPanelHandler;

	public void SetLiveEventsPanelHandler(LiveEventsPanelHandler eventsPanelHandler)
	{
		_eventsPanelHandler = eventsPanelHandler;
	}

	protected Transform[] playersSpawnPositions;
	public string[] playersObjectsPath;
	protected GameObject[] playersSpawed;

	/// <summary>
	/// Exits when the spawn positions are missing or too few for the place. playersObjectsPath is
	/// indexed by the class enum's value, and playersSpawed must already hold a slot for the place.
	/// </summary>
	protected IEnumerator SpawnPlayer(EPlayerClassType type, int place, int teamID)
	{
		if (playersSpawnPositions == null || playersSpawnPositions.Length <= place)
		{
			yield break;
		}

		ResourceRequest AsyncLoadedObj = Resources.LoadAsync(playersObjectsPath[(int) type]);

		while (!AsyncLoadedObj.isDone)
		{
			yield return null;
		}

		GameObject spawnedPlayer = Instantiate((GameObject) AsyncLoadedObj.asset, playersSpawnPositions[place]);

		playersSpawed[place] = spawnedPlayer;
	}

	bool playerResultFetched = false;
	bool globalPlayersResultFetched = false;

	/// <summary>
	/// Two steps, each retried after one second on failure. First comes the player's own score,
	/// then 50 scores around that rank. Rank 100 asks for 75 to 125; rank 10 is clamped to 0 to 50;
	/// an unknown rank asks for 0 to 50. Once both are fetched, it only schedules itself again
	/// after one second.
	/// </summary>
	protected IEnumerator RequestTopGlobalScores(float delay = 0)
	{
		yield return new WaitForSecondsRealtime(delay);
		if (!playerResultFetched)
		{
			LeaderboardController.Instance.getPlayerScore(_liveEvent.globalLeaderboardId, getPlayerLeaderboardPositionCompleted);
		}
		else
		{
			if (playerResultFetched && !globalPlayersResultFetched)
			{
				int iStart = 0;
				int iEnd = 50;
				if (playerGlobalPosition == -1)
				{
					iStart = 0;
					iEnd = 50;
				}
				else
				{
					iStart = Mathf.Max(0, playerGlobalPosition - 25);
					iEnd = iStart + 50;
				}

				LeaderboardController.Instance.getScores(_liveEvent.globalLeaderboardId, iStart, iEnd, RequestTopGlobalScoresCompleted);
			}
			else
			{
				StartCoroutine(RequestTopGlobalScores(1));
			}
		}
	}

	private void getPlayerLeaderboardPositionCompleted(bool success, PlayerRecord playerRecord)
	{
		if (this == null)
		{
			return;
		}

		if (!success)
		{
			StartCoroutine(RequestTopGlobalScores(1));
		}
		else
		{
			// A missing record leaves the rank unknown (-1), so the window starts at the top.
			playerGlobalPosition = playerRecord != null ? playerRecord.Position : -1;
			playerResultFetched = true;
			// Step 2: the score window around that rank, whose names the bots take.
			StartCoroutine(RequestTopGlobalScores());
		}
	}

	private void RequestTopGlobalScoresCompleted(bool success, List<PlayerRecord> recordList)
	{
		if (this == null)
		{
			return;
		}

		if (!success)
		{
			StartCoroutine(RequestTopGlobalScores(1));
		}
		else
		{
			// These records become the name pool that SetGhostProfile lends to generated ghosts.
			_playerRecords = recordList;
			globalPlayersResultFetched = true;
		}
	}
}
