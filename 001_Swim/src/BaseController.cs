/*
 * Runs a base-building mode in either a game scene or a menu scene. Start reads SWRVE resource
 * attributes and builds a list of slots from configuration. It then lays saved data over those
 * slots and launches the crafting and offer coroutines. Each frame, Update finishes any saved
 * pause, ticks every slot through its BaseSlotActivityHandler and pays out resources produced
 * offline once. The UI panel methods share SlotIndexSelectedByPlayer, slotBeingBuiltIndex and an
 * open-panel counter, and they price timers and missing crystals in gems. SaveBaseData and the
 * crafting save method write this state back into GameData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// MODE_GAME is the first member and so has the value 0, which means every `ControllerMode != 0`
/// check below reads as "not in game mode". MODE_MENU shows the base inside a menu and throttles
/// slot updates. MODE_SPECTATOR ticks buildings only once and is skipped by SaveBaseData.
/// </summary>
public enum BaseControllerMode
{
	MODE_GAME,
	MODE_MENU,
	MODE_SPECTATOR
}

public partial class BaseController : MonoBehaviour
{
	/// <summary>
	/// Used only when a pause start was saved without an end. ActivateBaseSlots then assumes the
	/// pause lasted this many seconds, capped at the current time.
	/// </summary>
	private int InterruptedPauseSeconds = 300;
	private Dictionary<BuildingResourceType, int> DefaultMaximumResourceCapacityDict = new Dictionary<BuildingResourceType, int>();
	/// <summary>
	/// Amounts queued through AddCurrentResourceForProcessing, summed per resource type. Update
	/// pays them out in one game-mode frame and then clears the dictionary.
	/// </summary>
	private Dictionary<BuildingResourceType, int> CurrentResourceProduced = new Dictionary<BuildingResourceType, int>();
	/// <summary>
	/// Starts true and is passed to each slot's GrindingUpdate. The first game-mode Update that
	/// reaches the payout step sets it to false, so offline production is handled in a single
	/// frame.
	/// </summary>
	private bool processOfflineResources = true;
	public BaseControllerMode ControllerMode;
	[Tooltip("Expected only in MODE_MENU")]
	public GameObject AttackQuestionPanel;
	private List<int> CurrentWaveCapsuleSpawnPointIndexes;
	private bool ActiveSlotHaveChanged;
	[HideInInspector]
	public Action<int> OnActiveSlotHaveChangedAction;
	[HideInInspector]
	public Action<int> OnSlotIndexSelectedByPlayerChangedAction;
	[HideInInspector]
	public Action OnBuildingTypewriterUpdateAction;
	[HideInInspector]
	public Action<bool> OnBaseIsUnderRealtimeAttackChangedAction;
	private bool SwrveConfig_Enabled;
	private bool SwrveConfig_TimeGatesEnabled;
	private long[] AttackHoursTimestamps;
	[Header("Gui Elements")]
	public Canvas BaseCanvas;
	public Canvas MainCanvas;
	public GameObject BuildingCompletedLightEffectPrefab;
	public BaseBuildingPopupHandler BaseBuildingPopup;
	public PopupHandler ExitToMenuPopupScreen;
	public GameObject OutOfSpaceBaseTeleportEffectPrefab;
	public BaseCurrencyEffectsHandler CrystalsCurrencyEffectsHandler;
	public BaseCurrencyEffectsHandler GemsCurrencyEffectsHandler;
	public IngameActionPanel IngameActionPanel;
	public GameObject AttackButton;
	public JoystickPlacer JoystickPlacer;
	public BaseBuildingInGameTutorial TutorialHandler;
	public GameObject MaxBuildingPanel;
	public GameObject UpgradeBuildingPanel;
	public GameObject UpgradeInProgressPanel;
	public GameObject RepairBuildingPanel;
	public GameObject GemsShopPanel;
	public GameObject CurrenciesPanel;
	public Image CurrenciesPanelCrystalsImage;
	public Text ResourceAmountText;
	public Text CoinAmountText;
	public Text GemsAmountText;
	public Text PlayerLevelText;
	private bool UpgradeInProgressPanelIsActive;
	private bool BuildingListPanelIsActive;
	private bool UpgradePanelIsActive;
	private bool RepairPanelIsActive;
	private bool MaxPanelIsActive;
	/// <summary>
	/// Count of open UI panels kept by SetOnUiPanelIsShownAction. It never drops below zero, and
	/// HideUpgradePanel resets it to zero outright.
	/// </summary>
	private int NumberOfUiPanelIsShownAtTheMoment;
	[Tooltip("Camera Render To Texture for Building Icons")]
	public Camera RenderToTextureCamera;
	public Camera MainCamera;
	public Camera BaseCamera;
	public Camera UiCamera;
	public Camera TutorialHandCamera;
	public BaseBuildingPinchToZoomAndSlideToMove BaseBuildingPinchToZoomAndSlideToMove;
	public Typewriter BuildingTypewriter;
	public GameObject BaseUnderAttackText;
	public GameObject ResourceTransportObject;
	public GameObject BuildingsScroll;
	public GameObject BaseBuildingObjectivePopup;
	public Material BaseUpgradePanelBuildingOverrideMaterial;
	public ShopOfferPopupHandler OfferPopup;
	public GameObject CrateCraftingButtonHint;
	public BaseBuildingCrateCraftingPopupHandler BaseBuildingCrateCraftingPopup;
	[Header("Menu GUI Elements")]
	public Text MenuNotificationCount;
	private bool MenuNotificationDisplayOnAllPanels;
	public GameObject MenuSpaceBaseNotificationHint;
	public BaseBuildingMenuNotificationHintHandler SmallNotificationHintHandler;
	public MenuPanelsManager PanelsManager;
	public MenuPanel SpaceBasePanel;
	public GameObject RenderCameraGalaxy;
	public GameObject SpaceBaseSunWrapper;
	public BaseBuildingMenuCrystalsAmountHandler CrystalsCounter;
	public GameObject CrystalsTransportObject;
	public Transform CrystalsTransportObjectStartPositionReference;
	public Image CrystalsPanelCrystalsImage;
	public GameObject FlyingCrystalsPrefab;
	[Tooltip("How often Controller will update notification status (in seconds)")]
	public float MenuNotificationUpdateInterval = 1f;
	private float MenuNotificationCheckTime;
	[Header("Debug Options")]
	public bool DoNotLoadSavedData;
	public bool ShowBaseDebugInfo;
	private bool BuildingsUpdatedInSpectatorMode;
	[HideInInspector]
	public bool AutoResourcePickup;
	private int CurrentTier = 1;
	/// <summary>
	/// Id of the slot the player selected, or -1 for none. Many methods use it directly as a
	/// SlotList index, so it must be valid whenever they run.
	/// </summary>
	private int SlotIndexSelectedByPlayer = -1;
	/// <summary>
	/// A selection to restore: StartBuilding copies it back when the current selection is -1 and
	/// then clears it.
	/// </summary>
	private int PreviousSlotIndexSelectedByPlayer = -1;
	/// <summary>
	/// Slot whose build or upgrade is running, or -1. UpgradeBuilding refuses to start while it is
	/// set, which keeps upgrades to one at a time. CompleteBuilding rescans the slots when it is
	/// -1.
	/// </summary>
	private int slotBeingBuiltIndex = -1;
	/// <summary>
	/// Seconds of frame time that MODE_MENU must accumulate before Update goes on to tick the
	/// slots.
	/// </summary>
	private double MenuModeMaxUpdateTime = 1.0;
	private double MenuModeCurrentDeltaTime;
	private bool BaseIsUnderRealtimeAttack;
	private int NumberOfEnemiesKilled;
	private int CurrentCapsuleNumber;
	private int CurrentWaveEnemiesToKill;
	private int CurrentWaveEnemiesKilled;
	private int NumberOfEnemiesToTriggerNextWave;
	private bool CreateCapsule;
	private int CapsuleSpawnedEnemies;
	private int CapsuleEnemiesFailedToSpawn;
	private int NumberOfEnemiesToKill = 10;
	private int NumberOfSmallEnemiesPerCapsule = 4;
	private int NumberOfBigEnemiesPerCapsule = 1;
	private bool SpaceBaseInMenuVisibile;
	private string CurrentMenuNotificationText;
	private MenuPanel MenuNotificationActivePanel;
	private bool GemsShopBackgroundFullBlack;
	[HideInInspector]
	public bool NextReviveForAdIfAvailable;
	private Text DebugTextComponent;
	private long LastClaimedResultTime;
	private bool TutorialSeen;
	private bool BaseBuildingMenuIsActive;
	private bool AttackQuestionPanelIsActive;
	[HideInInspector]
	public GameObject PlayerObject;
	[HideInInspector]
	public LevelController LevelController;
	private bool PlayerIsFreezed;
	private bool TurnOnSlotColliders;
	[HideInInspector]
	public bool ControllerFinishedStart;
	private bool BackToMenuPopupIsActive;
	private bool IsTutorialTapLocked;
	private bool IsTutorialSwipeLocked;
	private BaseBuildingType TutorialActiveBuilding;
	/// <summary>
	/// Countdown in seconds. UpdateMenuSpaceBaseHint does its work only when the countdown reaches
	/// zero, then restarts it from UpdateMenuSpaceBaseHintDefaultUpdateTime.
	/// </summary>
	private float UpdateMenuSpaceBaseHintNextUpdateTime;
	private float UpdateMenuSpaceBaseHintDefaultUpdateTime = 1f;
	[HideInInspector]
	public List<BaseSlot> SlotList = new List<BaseSlot>();
	public Action<bool> OnUiPanelIsShownAction;
	[HideInInspector]
	public List<BaseBuildingType> AlreadyBuilt = new List<BaseBuildingType>();
	/// <summary>
	/// Timestamps from Utils.getSystemTimestamp, where -1 means unset. PauseBase sets the start and
	/// ResumeBase sets the end. Once both are set, a game-mode Update runs PostPauseUpdate on the
	/// slots and clears both values.
	/// </summary>
	[HideInInspector]
	public long PauseStart = -1L;
	[HideInInspector]
	public long PauseEnd = -1L;
	public SoundIds StartBuildingSound = SoundIds.SOUND_NONE;
	public SoundIds BuildingCompletedSound = SoundIds.SOUND_NONE;
	public float SlotShineNotActiveDelay = 6f;
	public BaseBuildingType TypeToLimitTap;
	private bool EnteredTheBase;
	/// <summary>
	/// Crafting state: the end timestamp, the crafting slot and the slot with a crate ready to
	/// claim, each -1 when unset. CraftingRoutine copies the crafting slot into the claim slot once
	/// the end time passes.
	/// </summary>
	private long CrateCraftingEndTime = -1L;
	private int CrateCraftingSlotIndex = -1;
	private int CrateClaimSlotIndex = -1;
	private Coroutine BuildingUpgradeOfferCoroutine;
	[HideInInspector]
	public long DroneActiveStart = -1L;
	[HideInInspector]
	public long DroneActiveEnd = -1L;
	public BaseDetailsPopupHandler BaseDetailsPopupHandlerRef;
	public long GetCrateCraftingEndTime()
	{
		return CrateCraftingEndTime;
	}

	public int GetCrateCraftingSlotIndex()
	{
		return CrateCraftingSlotIndex;
	}

	public int GetCrateClaimSlotIndex()
	{
		return CrateClaimSlotIndex;
	}

	public void SetCrateCraftingEndTime(long NewCraftingEndTime)
	{
		CrateCraftingEndTime = NewCraftingEndTime;
	}

	public void SetCrateCraftingSlotIndex(int NewCraftingSlotIndex)
	{
		CrateCraftingSlotIndex = NewCraftingSlotIndex;
	}

	public void SetCrateClaimSlotIndex(int NewCrateClaimSlotIndex)
	{
		CrateClaimSlotIndex = NewCrateClaimSlotIndex;
	}

	public bool ProcessOfflineResources
	{
		get
		{
			return processOfflineResources;
		}
	}

	public bool GetGemsShopBackgroundFullBlack()
	{
		return GemsShopBackgroundFullBlack;
	}

	public void SetTutorialActiveBuilding(BaseBuildingType NewTutorialActiveBuilding)
	{
		TutorialActiveBuilding = NewTutorialActiveBuilding;
	}

	public BaseBuildingType GetTutorialActiveBuilding()
	{
		return TutorialActiveBuilding;
	}

	public bool GetPlayerIsFreezed()
	{
		return PlayerIsFreezed;
	}

	public bool GetTurnOnSlotColliders()
	{
		return TurnOnSlotColliders;
	}

	public bool GetBackToMenuPopupIsActive()
	{
		return BackToMenuPopupIsActive;
	}

	public bool GetBuildingListPanelIsActive()
	{
		return BuildingListPanelIsActive;
	}

	public void SetBuildingListPanelIsActive(bool NewBuildingListPanelIsActive)
	{
		BuildingListPanelIsActive = NewBuildingListPanelIsActive;
	}

	public bool GetUpgradePanelIsActive()
	{
		return UpgradePanelIsActive;
	}

	public void SetUpgradePanelIsActive(bool NewUpgradePanelIsActive)
	{
		UpgradePanelIsActive = NewUpgradePanelIsActive;
	}

	public bool GetMaxPanelIsActive()
	{
		return MaxPanelIsActive;
	}

	public void SetMaxPanelIsActive(bool NewMaxPanelIsActive)
	{
		MaxPanelIsActive = NewMaxPanelIsActive;
	}

	public bool GetUpgradeInProgressPanelIsActive()
	{
		return UpgradeInProgressPanelIsActive;
	}

	public bool GetRepairPanelIsActive()
	{
		return RepairPanelIsActive;
	}

	public void SetRepairPanelIsActive(bool NewRepairPanelIsActive)
	{
		RepairPanelIsActive = NewRepairPanelIsActive;
	}

	/// <summary>
	/// Notifies listeners with the current selection, then refreshes the building typewriter. Build
	/// start, cancel, completion and reset all call it so that dependent UI follows the slot state.
	/// </summary>
	public void SetActiveSlotHaveChanged()
	{
		if (OnActiveSlotHaveChangedAction != null)
		{
			OnActiveSlotHaveChangedAction(SlotIndexSelectedByPlayer);
		}
		BuildingTypewriterUpdate(SlotIndexSelectedByPlayer);
	}

	public bool GetBaseIsUnderRealtimeAttack()
	{
		return BaseIsUnderRealtimeAttack;
	}

	public bool GetEnabled()
	{
		return SwrveConfig_Enabled;
	}

	public bool GetTimeGatesEnabled()
	{
		return SwrveConfig_TimeGatesEnabled;
	}

	public bool GetTutorialSeen()
	{
		return TutorialSeen;
	}

	public int SlotBeingBuiltIndex
	{
		get
		{
			return slotBeingBuiltIndex;
		}
		set
		{
			slotBeingBuiltIndex = value;
		}
	}

	public bool GetBaseBuildingMenuIsActive()
	{
		return BaseBuildingMenuIsActive;
	}

	/// <summary>
	/// The third argument is the fallback value, true for both flags. While Enabled is false,
	/// Update returns at once and nothing in the base ticks.
	/// </summary>
	private void ReadSwrveConfiguration()
	{
		SwrveConfig_Enabled = SWRVE.GetResourceAttribute<bool>("BaseBuilding", "Enabled", true);
		SwrveConfig_TimeGatesEnabled = SWRVE.GetResourceAttribute<bool>("BaseBuilding", "TimeGatesEnabled", true);
	}

	/// <summary>
	/// Changes the flag only on a real transition. A repeated call with the same value leaves it as
	/// is, so the net effect equals a plain assignment.
	/// </summary>
	public void SetBaseBuildingMenuIsActive(bool NewBaseBuildingMenuIsActive)
	{
		if (BaseBuildingMenuIsActive && !NewBaseBuildingMenuIsActive)
		{
			BaseBuildingMenuIsActive = false;
		}
		else if (!BaseBuildingMenuIsActive && NewBaseBuildingMenuIsActive)
		{
			BaseBuildingMenuIsActive = true;
		}
	}

	/// <summary>
	/// Sums the amounts per resource type; the slot id is not used. Example: queuing 5 and then 7
	/// crystals leaves 12.
	/// </summary>
	public void AddCurrentResourceForProcessing(BuildingResourceType GrindType, int Amount, int SlotId)
	{
		int value = 0;
		if (CurrentResourceProduced.TryGetValue(GrindType, out value))
		{
			CurrentResourceProduced[GrindType] = value + Amount;
		}
		else
		{
			CurrentResourceProduced.Add(GrindType, Amount);
		}
	}

	/// <summary>
	/// Only positive crystal amounts are handled; other resource types fall through. The crystals
	/// are added and saved first, and then an open list or upgrade panel refreshes so that
	/// affordability matches the new balance. The fly-to-topbar animation starts from the slot's
	/// screen position only in game mode, for a real slot, with no saved pause and an unfrozen
	/// player. Its completion runs CrystalsReachTopBar, which updates the counter.
	/// </summary>
	public void AddAmountOfResourceToPlayer(BuildingResourceType GrindType, int Amount, int SlotId)
	{
		if (GrindType == BuildingResourceType.RESOURCE_CRYSTAL && Amount > 0)
		{
			TrophiesManager.SetTrophyProgressToCompleted(GameData.Instance.getTrophies().ClaimCrystals);
			GameData.Instance.addCrystals(Amount, "Base");
			GameData.Instance.savePlayerData();
			UpdateBuildingOrUpgradePanels();
			if (ControllerMode == BaseControllerMode.MODE_GAME && SlotId >= 0 && PauseStart == -1 && !PlayerIsFreezed)
			{
				ResourceTransportObject.SetActive(true);
				UIExtensions.MoveToScreenPixelPosition(ResourceTransportObject.transform.GetComponent<RectTransform>(), MainCanvas, UIExtensions.WorldPositionToScreenPixels(SlotList[SlotId].Object.transform.position, BaseCamera, UiCamera, MainCanvas.GetComponent<RectTransform>()));
				ResourceTransportObject.gameObject.GetComponent<BaseBuildingFlyToTopbarHandler>().SetResourceAmount(Amount);
				ResourceTransportObject.gameObject.GetComponent<BaseBuildingFlyToTopbarHandler>().Animate();
			}
			// Slot -1 means a payout without a slot position, such as the offline payout in
			// Update. No animation runs then, so the counter text is updated directly.
			if (Amount > 0 && SlotId == -1)
			{
				ResourceAmountTextUpdate();
			}
		}
	}

	/// <summary>
	/// Pulses the menu crystal icon. The first tween scales it to twice its size over 0.25 s, and
	/// the second, delayed 0.25 s, scales it back, giving a 0.5 s bounce. The counter is then set
	/// to the stored total. FlyCrystals subscribes this only for its first crystal, so it runs once
	/// per claim.
	/// </summary>
	public void CrystalsReachMenuBar(int CrystalsTransported)
	{
		float num = 0.25f;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("easeType", iTween.EaseType.easeOutSine);
		hashtable.Add("scale", Vector3.one * 2f);
		hashtable.Add("time", num);
		hashtable.Add("islocal", false);
		hashtable.Add("onComplete", "OnStage2Complete");
		Hashtable args = hashtable;
		hashtable = new Hashtable();
		hashtable.Add("easeType", iTween.EaseType.easeInSine);
		hashtable.Add("scale", Vector3.one);
		hashtable.Add("time", num);
		hashtable.Add("islocal", false);
		hashtable.Add("delay", num);
		hashtable.Add("onComplete", "OnStage2Complete");
		Hashtable args2 = hashtable;
		iTween.ScaleTo(CrystalsPanelCrystalsImage.gameObject, args);
		iTween.ScaleTo(CrystalsPanelCrystalsImage.gameObject, args2);
		CrystalsCounter.SetAmount(GameData.Instance.getCrystals(), true);
	}

	/// <summary>
	/// Gives the topbar crystal icon the same 0.5 s bounce and adds particles. Start subscribes it
	/// to the fly-to-topbar completion, OnDisable removes it, and UnlockBase calls it directly.
	/// </summary>
	public void CrystalsReachTopBar(int Value)
	{
		ResourceAmountTextUpdate();
		float num = 0.25f;
		Hashtable hashtable = new Hashtable();
		hashtable.Add("easeType", iTween.EaseType.easeOutSine);
		hashtable.Add("scale", Vector3.one * 2f);
		hashtable.Add("time", num);
		hashtable.Add("islocal", false);
		hashtable.Add("onComplete", "OnStage2Complete");
		Hashtable args = hashtable;
		hashtable = new Hashtable();
		hashtable.Add("easeType", iTween.EaseType.easeInSine);
		hashtable.Add("scale", Vector3.one);
		hashtable.Add("time", num);
		hashtable.Add("islocal", false);
		hashtable.Add("delay", num);
		hashtable.Add("onComplete", "OnStage2Complete");
		Hashtable args2 = hashtable;
		iTween.ScaleTo(CurrenciesPanelCrystalsImage.gameObject, args);
		iTween.ScaleTo(CurrenciesPanelCrystalsImage.gameObject, args2);
		CrystalsCurrencyEffectsHandler.CurrencySpecialParticles();
	}

	public void ShowBuildingsList()
	{
		BuildingsScroll.GetComponent<BaseBuildingBuildingScrollHandler>().ShowBuildingList();
	}

	/// <summary>
	/// Sets the hint, then selects the first empty slot. If no slot is empty, the selection becomes
	/// -1 and every panel flag is cleared.
	/// </summary>
	public void ShowBuildingsListWithHint(BaseBuildingType BuildingToShowHintOn, string HintTextToShow)
	{
		BuildingsScroll.GetComponent<BaseBuildingBuildingScrollHandler>().SetBuildingListHintOnBuilding(BuildingToShowHintOn, HintTextToShow);
		SetSlotIndexSelectedByPlayer(GetFreeSlotIndexToBuildOn());
	}

	/// <summary>
	/// Runs in game mode only. The building list has precedence: the upgrade panel refreshes only
	/// while the list is closed.
	/// </summary>
	public void UpdateBuildingOrUpgradePanels()
	{
		if (ControllerMode != 0)
		{
			return;
		}
		if (BuildingListPanelIsActive)
		{
			BuildingsScroll.GetComponent<BaseBuildingBuildingScrollHandler>().RefreshBuildingsList();
		}
		else if (UpgradePanelIsActive)
		{
			UpgradeBuildingPanel.GetComponent<BaseBuildingUpgradePanelHandler>().RefreshUpgradePanel();
		}
	}

	/// <summary>
	/// Ignored until the tutorial has been seen.
	/// </summary>
	public void HideBuildingListByClickingOutside()
	{
		if (TutorialSeen)
		{
			HideBuildingsList();
			AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		}
	}

	/// <summary>
	/// Finds the selected slot by id and has its handler act as if tapped, which deselects it.
	/// Nothing happens when no slot matches, including when the selection is -1.
	/// </summary>
	public void PerformFakeTapOnSelectedSlotToUnselectIt()
	{
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.Id == SlotIndexSelectedByPlayer)
			{
				BaseSlotActivityHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
				componentInChildren.FakeTapOnSlotToUnselect();
				break;
			}
		}
	}

	/// <summary>
	/// With ByBuildStart true the slot stays selected, because StartBuilding still reads the
	/// selection after closing the list.
	/// </summary>
	public void HideBuildingsList(bool ByBuildStart = false)
	{
		BuildingsScroll.GetComponent<BaseBuildingBuildingScrollHandler>().HideBuildingList();
		if (!ByBuildStart)
		{
			PerformFakeTapOnSelectedSlotToUnselectIt();
		}
	}

	/// <summary>
	/// Registers the back button, marks the panel active, raises the open-panel count and pushes
	/// the panel onto GameData's window stack. HideUpgradeInProgressPanel undoes each of these
	/// steps.
	/// </summary>
	public void ShowUpgradeInProgressPanel()
	{
		AndroidBackButtonManager.Instance.SetAndroidBackButton(HideUpgradeInProgressPanel);
		UpgradeInProgressPanel.gameObject.SetActive(true);
		UpgradeInProgressPanelIsActive = true;
		SetOnUiPanelIsShownAction(true);
		GameData.Instance.pushWindowOnStack(UpgradeInProgressPanel.gameObject);
	}

	public void HideUpgradeInProgressPanelByClickingOutside()
	{
		HideUpgradeInProgressPanel();
		PerformFakeTapOnSelectedSlotToUnselectIt();
	}

	/// <summary>
	/// Runs only while the panel is flagged active, so a second call cannot pop the window stack or
	/// lower the counter again. The back-button handler is left in place when the complete-now
	/// action was just used.
	/// </summary>
	public void HideUpgradeInProgressPanel()
	{
		if (UpgradeInProgressPanelIsActive)
		{
			if (!UpgradeInProgressPanel.GetComponent<BaseBuildingCompleteNowPanel>().CompleteNowJustHaveBeenUsed)
			{
				AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
			}
			UpgradeInProgressPanel.gameObject.SetActive(false);
			UpgradeInProgressPanelIsActive = false;
			SetOnUiPanelIsShownAction(false);
			PerformFakeTapOnSelectedSlotToUnselectIt();
			GameData.Instance.popLastWindowFromStack();
		}
	}

	private void UpdateUpgradeInProgressPanel()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME)
		{
			UpgradeInProgressPanel.gameObject.GetComponent<BaseBuildingCompleteNowPanel>().UpdateUpgradeInProgressPanel();
		}
	}

	public void HideUpgradePanelByClickingOutside()
	{
		if (TutorialSeen)
		{
			HideUpgradePanel(false);
		}
	}

	public void HideUpgradePanel()
	{
		HideUpgradePanel(false);
	}

	/// <summary>
	/// Closing the panel during the tutorial advances the tutorial state. With ByUpgradeStart true
	/// the slot stays selected, because UpgradeBuilding still works with it afterwards. The
	/// open-panel count is zeroed rather than decremented.
	/// </summary>
	public void HideUpgradePanel(bool ByUpgradeStart = false)
	{
		if (UpgradePanelIsActive)
		{
			if (!TutorialSeen)
			{
				TutorialHandler.AdvanceToNextState();
			}
			if (SlotIndexSelectedByPlayer != -1 && !ByUpgradeStart)
			{
				PerformFakeTapOnSelectedSlotToUnselectIt();
			}
			UpgradePanelIsActive = false;
			SetOnUiPanelIsShownAction(false);
			UpgradeBuildingPanel.SetActive(false);
			AndroidBackButtonManager.Instance.ClearAndroidBackButton();
			ResetNumberOfUiPanelIsShownAtTheMoment();
		}
	}

	/// <summary>
	/// Opens the panel through its handler only when it is not already active. This method does not
	/// set the active flag itself.
	/// </summary>
	public void ShowUpgradePanel()
	{
		if (!UpgradePanelIsActive)
		{
			UpgradeBuildingPanel.GetComponent<BaseBuildingUpgradePanelHandler>().ShowUpgradePanel();
			if (!TutorialSeen)
			{
				TutorialHandler.AdvanceToNextState();
			}
		}
	}

	public void ShowMaxPanel()
	{
		MaxBuildingPanel.GetComponent<BaseBuildingMaxLevelPanelHandler>().ShowMaxPanel();
	}

	public void HideMaxPanel()
	{
		MaxBuildingPanel.GetComponent<BaseBuildingMaxLevelPanelHandler>().HideMaxPanel();
		PerformFakeTapOnSelectedSlotToUnselectIt();
	}

	/// <summary>
	/// Each console name maps to a private method of this class. ResetSlot, ShowBaseDebug and
	/// SetCrystals receive the command's argument string.
	/// </summary>
	private void RegisterConsoleCommands()
	{
		ConsoleCommandManager.RegisterConsoleCommand("resetbase", ResetBase, "Reset whole base to start state");
		ConsoleCommandManager.RegisterConsoleCommand("resetbaseslot", ResetSlot, "Reset slot given by [SlotId]");
		ConsoleCommandManager.RegisterConsoleCommand("showbasedebug", ShowBaseDebug, "Show debug information on the slots [true/false]");
		ConsoleCommandManager.RegisterConsoleCommand("resetbasecrystals", ResetCrystals, "Resets number of Crystal Resources");
		ConsoleCommandManager.RegisterConsoleCommand("setbasecrystals", SetCrystals, "Sets number of Crystal Resources");
		ConsoleCommandManager.RegisterConsoleCommand("pausebase", PauseBase, "Pause Building and Grinding");
		ConsoleCommandManager.RegisterConsoleCommand("resumebase", ResumeBase, "Resume Building and Grinding");
		ConsoleCommandManager.RegisterConsoleCommand("unlockbase", UnlockBase, "Mark Base Tutorial as seen...");
		ConsoleCommandManager.RegisterConsoleCommand("lockbase", LockBase, "Mark Base Tutorial as NOT seen...");
		ConsoleCommandManager.RegisterConsoleCommand("restartbasetut", RestartBaseTutorial, "RestartBaseTutorial - Needs Scene reenter");
	}

	/// <summary>
	/// Game mode only: deactivates the first GameObject whose name contains "MapContainer".
	/// Object.FindObjectsOfType returns active objects only, so one that is already hidden is not
	/// found.
	/// </summary>
	private void MakeTerrainLevelDissapear()
	{
		if (ControllerMode != 0)
		{
			return;
		}
		GameObject[] array = (GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].name.Contains("MapContainer"))
			{
				array[i].SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// Moves the count from spawned to failed. Zero or negative input is ignored.
	/// </summary>
	public void AddCapsuleEnemiesFailedToSpawn(int EnemiesFailedToSpawn)
	{
		if (EnemiesFailedToSpawn > 0)
		{
			CapsuleEnemiesFailedToSpawn += EnemiesFailedToSpawn;
			CapsuleSpawnedEnemies -= EnemiesFailedToSpawn;
		}
	}

	/// <summary>
	/// Clears every BUILDING_STANDARD_B slot and the in-progress index, then adds that type again
	/// at level 1. The cleared slots no longer hold the type, so AddBuildingAtLevel picks the first
	/// empty standard slot outside the two tutorial slot ids.
	/// </summary>
	private void ResetTutorialInBase()
	{
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.BuildingType == BaseBuildingType.BUILDING_STANDARD_B)
			{
				ResetSlot(slot.Id.ToString());
			}
		}
		slotBeingBuiltIndex = -1;
		AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_B, 1);
	}

	/// <summary>
	/// The order of steps matters. ActivateBaseSlots loads TutorialSeen and the timestamps, so the
	/// tutorial checks and UpdateInGameBuildingAbilities must come after it. The capacity
	/// dictionary must be filled before UpdateMenuNotification asks for storage capacity. Crafting
	/// data is read before CraftingRoutine starts at the end.
	/// </summary>
	private void Start()
	{
		ReadSwrveConfiguration();
		PlayerObject = GameObject.FindGameObjectWithTag("Player");
		GameObject gameObject = GameObject.Find("LevelController");
		if (gameObject != null)
		{
			LevelController = gameObject.GetComponent<LevelController>();
		}
		MakeTerrainLevelDissapear();
		RegisterConsoleCommands();
		// Dictionary.Add throws if the configuration lists a resource type twice.
		foreach (ResourceAmountConfig item in BaseBuildingConfig.Instance.MaximumResourceCapacity)
		{
			DefaultMaximumResourceCapacityDict.Add(item.GrindType, item.Amount);
		}
		if (ControllerMode == BaseControllerMode.MODE_GAME)
		{
			ResourceAmountText.gameObject.SetActive(true);
		}
		else if (CoinAmountText != null)
		{
			CoinAmountText.gameObject.SetActive(false);
		}
		if (PlayerLevelText != null)
		{
			PlayerLevelText.gameObject.SetActive(false);
		}
		ResourceAmountTextUpdate();
		CoinAmountTextUpdate();
		GemsAmountTextUpdate();
		PlayerLevelTextUpdate();
		ActivateBaseSlots();
		CheckBaseSlotsBeforeTutorial();
		UpdateInGameBuildingAbilities();
		ReadBaseBuildingCraftingData();
		if (ControllerMode == BaseControllerMode.MODE_GAME)
		{
			Pathfinder.Instance.init();
		}
		UpdateMenuNotification();
		if (!TutorialSeen)
		{
			ResetTutorialInBase();
		}
		ControllerFinishedStart = true;
		if (ControllerMode == BaseControllerMode.MODE_GAME)
		{
			if (GemsShopPanel != null)
			{
				GemsShopPanel.SetActive(false);
			}
			BaseBuildingFlyToTopbarHandler baseBuildingFlyToTopbarHandler = ResourceTransportObject.gameObject.GetComponent<BaseBuildingFlyToTopbarHandler>();
			// Pairs with the unsubscribe in OnDisable.
			baseBuildingFlyToTopbarHandler.OnTrasportCompleteAction += CrystalsReachTopBar;
		}
		Utils.FixTapSwipeProblem();
		if (ControllerMode == BaseControllerMode.MODE_GAME)
		{
			GameData.Instance.setRootWindowOnStack(MainCanvas.gameObject);
			// This coroutine stops itself on its first check; see
			// ShowBuildingUpgradeOfferIfAvailable.
			BuildingUpgradeOfferCoroutine = StartCoroutine(CheckIfBuildingUpgradeOfferIfAvailable());
		}
		StartCoroutine(CraftingRoutine());
	}

	public void SetActionButtonsActive(bool Active)
	{
		AttackButton.gameObject.SetActive(Active);
		IngameActionPanel.actionButtons.SetActive(Active);
	}

	/// <summary>
	/// In menu mode, the base and its sun are shown only while the space base panel is the current
	/// panel.
	/// </summary>
	public void UpdateBaseInMenuShown()
	{
		if (ControllerMode == BaseControllerMode.MODE_MENU)
		{
			if (PanelsManager.currentActivePanel == SpaceBasePanel)
			{
				SpaceBaseSunWrapper.SetActive(true);
				BaseInMenuShown(true);
			}
			else
			{
				SpaceBaseSunWrapper.SetActive(false);
				BaseInMenuShown(false);
			}
		}
	}

	/// <summary>
	/// Moves the base's parent between a fixed position and the same position 1000 units higher,
	/// which puts it out of view. The flag makes repeated calls with the same value do nothing.
	/// </summary>
	public void BaseInMenuShown(bool isShown)
	{
		if (ControllerMode == BaseControllerMode.MODE_MENU)
		{
			if (isShown && !SpaceBaseInMenuVisibile)
			{
				SpaceBaseInMenuVisibile = true;
				base.gameObject.transform.parent.gameObject.transform.position = new Vector3(0.1199999f, -12.59f, 110f);
			}
			else if (!isShown && SpaceBaseInMenuVisibile)
			{
				SpaceBaseInMenuVisibile = false;
				base.gameObject.transform.parent.gameObject.transform.position = new Vector3(0.1199999f, -12.59f, 110f) + new Vector3(0f, 1000f, 0f);
			}
		}
	}

	/// <summary>
	/// Counts up to two items: a completed building not yet reported, and ground crystals that have
	/// reached storage capacity. Example: one completed slot and 500 of 500 crystals give 2. A
	/// count of 0 hides the badge's parent.
	/// </summary>
	public void UpdateMenuNotification()
	{
		int num = 0;
		if (GameData.Instance != null && GameData.Instance.GetBaseBuilderData().BuildingCompletedSlotIdForNotification >= 0)
		{
			num++;
		}
		if (GetGrindedOffline(BuildingResourceType.RESOURCE_CRYSTAL) >= GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL))
		{
			num++;
		}
		if (MenuNotificationCount != null)
		{
			MenuNotificationCount.text = num.ToString();
			MenuNotificationCount.transform.parent.gameObject.SetActive(num > 0);
		}
	}

	/// <summary>
	/// Skips the update when the same text is already visible. Otherwise it records the current
	/// panel and the all-panels flag, which UpdateMenuSpaceBaseHint later reads to decide whether
	/// to hide the hint.
	/// </summary>
	public void SetMenuNotificationHint(string notificationText, bool displayOnAllPanels = false)
	{
		if (!(CurrentMenuNotificationText == notificationText) || !SmallNotificationHintHandler.NotificationHint.activeSelf)
		{
			MenuNotificationActivePanel = PanelsManager.currentActivePanel;
			MenuNotificationDisplayOnAllPanels = displayOnAllPanels;
			CurrentMenuNotificationText = notificationText;
			SmallNotificationHintHandler.SetText(notificationText);
			SmallNotificationHintHandler.NotificationHint.SetActive(true);
		}
	}

	/// <summary>
	/// Does its work about once per second, driven by the countdown. Before the game tutorial is
	/// complete, it hides a hint that belongs to another panel while the space base panel is shown.
	/// After that, while no details popup is open, it shows one hint in priority order: a crate
	/// ready to claim, then a finished or upgraded building, then full crystal storage. When none
	/// applies, it hides the hint. While the details popup is open, it hides the unlock hint once
	/// and stores it as seen.
	/// </summary>
	private void UpdateMenuSpaceBaseHint()
	{
		if (SmallNotificationHintHandler != null && UpdateMenuSpaceBaseHintNextUpdateTime <= 0f)
		{
			if (!GameData.Instance.isTutorialCompleted())
			{
				if (PanelsManager.currentActivePanel == SpaceBasePanel && !MenuNotificationDisplayOnAllPanels && SmallNotificationHintHandler.NotificationHint.activeSelf && PanelsManager.currentActivePanel != MenuNotificationActivePanel)
				{
					SmallNotificationHintHandler.NotificationHint.SetActive(false);
				}
			}
			else if (BaseDetailsPopupHandlerRef == null || (BaseDetailsPopupHandlerRef != null && !BaseDetailsPopupHandlerRef.gameObject.activeInHierarchy))
			{
				if (GameData.Instance.getBaseUnlockedNotificationSeen() && TutorialSeen)
				{
					// A crate can be claimed once a claim slot is set and the crafting end time is
					// not in the future.
					bool flag = GetCrateClaimSlotIndex() > -1 && !(GetCrateCraftingEndTime() > Utils.getSystemTimestamp());
					if (flag)
					{
						SetMenuNotificationHint(Localizer.text("BASEMENU_CLAIM"), true);
					}
					else
					{
						int buildingCompletedSlotIdForNotification = GameData.Instance.GetBaseBuilderData().BuildingCompletedSlotIdForNotification;
						if (buildingCompletedSlotIdForNotification >= 0)
						{
							string buildingNameFromSlotId = GetBuildingNameFromSlotId(buildingCompletedSlotIdForNotification);
							int buildingLevelFromSlotId = GetBuildingLevelFromSlotId(buildingCompletedSlotIdForNotification);
							// Level 1 or below is reported as a new building, higher levels as an
							// upgrade.
							string notificationText = Localizer.text((buildingLevelFromSlotId <= 1) ? "BASEMENU_FINISHED" : "BASEMENU_UPGRADED");
							SetMenuNotificationHint(notificationText, true);
						}
						else if (GetGrindedOffline(BuildingResourceType.RESOURCE_CRYSTAL) >= GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL))
						{
							SetMenuNotificationHint(Localizer.text("BASEMENU_CLAIM"), true);
						}
						else if (buildingCompletedSlotIdForNotification == -1 && SmallNotificationHintHandler.NotificationHint.activeInHierarchy)
						{
							SmallNotificationHintHandler.NotificationHint.SetActive(false);
						}
					}
				}
			}
			else if (!GameData.Instance.getBaseUnlockedNotificationSeen() && TutorialSeen)
			{
				SmallNotificationHintHandler.NotificationHint.SetActive(false);
				GameData.Instance.setBaseUnlockedNotificationSeen(true);
				GameData.Instance.savePlayerData();
			}
			UpdateMenuSpaceBaseHintNextUpdateTime = UpdateMenuSpaceBaseHintDefaultUpdateTime;
		}
		UpdateMenuSpaceBaseHintNextUpdateTime -= Time.deltaTime;
	}

	/// <summary>
	/// The badge refresh is throttled by MenuNotificationUpdateInterval; the hint keeps its own
	/// countdown.
	/// </summary>
	private void UpdateMenu()
	{
		if (Time.time > MenuNotificationCheckTime)
		{
			MenuNotificationCheckTime = Time.time + MenuNotificationUpdateInterval;
			UpdateMenuNotification();
		}
		UpdateMenuSpaceBaseHint();
	}

	public void GemsAmountTextUpdate()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME && GemsAmountText != null)
		{
			GemsAmountText.text = GameData.Instance.getGems().ToString();
		}
	}

	public void ResourceAmountTextUpdate()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME && ResourceAmountText != null)
		{
			ResourceAmountText.text = GameData.Instance.getCrystals().ToString();
		}
	}

	public void CoinAmountTextUpdate()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME && CoinAmountText != null)
		{
			CoinAmountText.text = GameData.Instance.getCoins().ToString();
		}
	}

	/// <summary>
	/// Outside menu mode PlayerLevelText must be assigned, because it is used here without a null
	/// check.
	/// </summary>
	public void PlayerLevelTextUpdate()
	{
		if (ControllerMode != BaseControllerMode.MODE_MENU)
		{
			PlayerLevelText.text = "Player Level: " + GameData.Instance.getPlayerLevel();
			if (ControllerMode == BaseControllerMode.MODE_SPECTATOR)
			{
				PlayerLevelText.text += " [SPECTATOR MODE IS ON]";
			}
		}
	}

	/// <summary>
	/// Game mode only. Only an empty slot (level 0) can start a new building. When the slot handler
	/// accepts, the type is recorded and the list closes without deselecting. The slot then becomes
	/// the one being built, and listeners are notified.
	/// </summary>
	public void StartBuilding(BaseBuildingType BuildingType)
	{
		if (ControllerMode != 0)
		{
			return;
		}
		if (!TutorialSeen)
		{
			TutorialHandler.AdvanceToNextState();
		}
		// Restores a selection that was cleared between opening the list and picking a building.
		if (SlotIndexSelectedByPlayer == -1 && PreviousSlotIndexSelectedByPlayer >= 0)
		{
			SlotIndexSelectedByPlayer = PreviousSlotIndexSelectedByPlayer;
			PreviousSlotIndexSelectedByPlayer = -1;
		}
		if (SlotList[SlotIndexSelectedByPlayer].Level == 0)
		{
			BaseSlotActivityHandler componentInChildren = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			if (componentInChildren.StartBuilding(BuildingType))
			{
				AlreadyBuilt.Add(BuildingType);
				HideBuildingsList(true);
				slotBeingBuiltIndex = SlotIndexSelectedByPlayer;
				SetActiveSlotHaveChanged();
				if (StartBuildingSound != 0)
				{
					AudioManager.Instance.playSound(StartBuildingSound);
				}
			}
		}
	}

	/// <summary>
	/// Cancels only when the selected slot is the one being built. Clearing the selection
	/// afterwards also resets every panel flag.
	/// </summary>
	public void CancelBuilding()
	{
		if (ControllerMode != 0)
		{
			return;
		}
		if (SlotIndexSelectedByPlayer > -1 && slotBeingBuiltIndex == SlotIndexSelectedByPlayer)
		{
			BaseSlotActivityHandler componentInChildren = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			componentInChildren.CancelBuilding();
			componentInChildren.SetIsSelected(false);
			SetSlotIndexSelectedByPlayer(-1);
			SetActiveSlotHaveChanged();
		}
	}

	public void InstantUpgradeBuilding()
	{
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		UpgradeBuilding(true);
	}

	/// <summary>
	/// Needs a selected, already built slot and no other build in progress. The handler is called
	/// with BUILDING_NONE here, where StartBuilding passes a building type. With Instant the build
	/// completes at once and is charged by crystal price, since ByButton stays false.
	/// </summary>
	public void UpgradeBuilding(bool Instant = false)
	{
		if (ControllerMode != 0)
		{
			return;
		}
		if (SlotIndexSelectedByPlayer <= -1 || SlotList[SlotIndexSelectedByPlayer].Level < 1)
		{
			return;
		}
		BaseSlotActivityHandler componentInChildren = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
		if (slotBeingBuiltIndex == -1 && componentInChildren.StartBuilding(BaseBuildingType.BUILDING_NONE))
		{
			slotBeingBuiltIndex = SlotIndexSelectedByPlayer;
			UpgradeBuildingPanel.SetActive(false);
			HideUpgradePanel(true);
			SetActiveSlotHaveChanged();
			if (Instant)
			{
				CompleteBuildingNow();
			}
			else if (StartBuildingSound != 0)
			{
				AudioManager.Instance.playSound(StartBuildingSound);
			}
		}
	}

	/// <summary>
	/// Runs only while the level is running: logs an event and opens the shop at section 1.
	/// </summary>
	public void ShowShopForCrystalsFromTopbar()
	{
		if (LevelController != null && LevelController.gameRunning)
		{
			SWRVE.SendEvent("menu.crystalstap");
			SWRVE.SendUserAttributes();
			ShowGemsShop(1);
		}
	}

	/// <summary>
	/// Runs only while the level is running: logs an event and opens the shop at section 2.
	/// </summary>
	public void ShowShopForGemsFromTopbar()
	{
		if (LevelController != null && LevelController.gameRunning)
		{
			SWRVE.SendEvent("menu.hcBaseTap");
			SWRVE.SendUserAttributes();
			ShowGemsShop(2);
		}
	}

	public void CompleteBuildingNowFromButton()
	{
		CompleteBuildingNow(false, true);
	}

	/// <summary>
	/// Charges gems and finishes the current build. Pressed from the button, the cost comes from
	/// the remaining seconds; otherwise it comes from the crystal price of the slot's level. During
	/// the tutorial nothing is charged. With too few gems the gem shop opens and the build stays
	/// unfinished. With ItWasOtherBuilding no charge is taken, and the selected slot's list or
	/// upgrade panel reopens afterwards.
	/// </summary>
	public void CompleteBuildingNow(bool ItWasOtherBuilding = false, bool ByButton = false)
	{
		if (ControllerMode != 0)
		{
			return;
		}
		if (!TutorialSeen)
		{
			TutorialHandler.AdvanceToNextState();
		}
		if (!ItWasOtherBuilding)
		{
			BaseSlotActivityHandler componentInChildren = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			if (componentInChildren != null)
			{
				int buildSecondsRemaining = (int)componentInChildren.GetBuildSecondsRemaining();
				int num = 0;
				if (ByButton)
				{
					num = GetHCAmountFromSeconds(buildSecondsRemaining);
				}
				else if (SlotList[SlotIndexSelectedByPlayer].BuildingType != 0)
				{
					BuildingConfig buildingConfig = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[SlotList[SlotIndexSelectedByPlayer].BuildingType];
					if (buildingConfig.MaximumBuildLevel == buildingConfig.BuildLevels.Count && buildingConfig.MaximumBuildLevel >= SlotList[SlotIndexSelectedByPlayer].Level)
					{
						int CrystalAmount = 0;
						int CoinAmount = 0;
						int BuildPriceCfgLevel = 0;
						componentInChildren.FindBuildPriceCfgLevel(out BuildPriceCfgLevel, SlotList[SlotIndexSelectedByPlayer].Level);
						if (buildingConfig.BuildPricesAsArray.Length > 0 && BuildPriceCfgLevel >= 1 && BuildPriceCfgLevel <= buildingConfig.BuildPricesAsArray.Length)
						{
							CrystalAmount = buildingConfig.BuildPricesAsArray[BuildPriceCfgLevel - 1].CrystalAmount;
							CoinAmount = buildingConfig.BuildPricesAsArray[BuildPriceCfgLevel - 1].CoinAmount;
							// Integer division by the "InstantUpgradeResourcePerHC" attribute
							// (default 40), raised to at least 1. Example: 250 crystals cost 250 /
							// 40 = 6 gems, and 30 crystals cost 1.
							num = Mathf.Max(CrystalAmount / SWRVE.GetResourceAttribute<int>("BaseBuilding", "InstantUpgradeResourcePerHC", 40), 1);
						}
						else
						{
							Debug.LogError("Wrong Configuration of BuildPrices...");
						}
					}
				}
				// The balance is checked before spending, so a failed check returns without
				// completing the build.
				if (TutorialSeen)
				{
					if (num > GameData.Instance.getGems())
					{
						SetGemsShopBackgroundFullBlack();
						ShowGemsShop(2);
						return;
					}
					GameData.Instance.spendGems(num);
					GameData.Instance.savePlayerData();
					if (ByButton)
					{
						SWRVE.SendUserAttributes();
						SWRVE.SendPurchase("Base_SkipTimegate", "HC", num, 1);
					}
					GemsAmountDecreesedFX();
					GemsAmountTextUpdate();
				}
			}
		}
		CompleteBuilding(true);
		if (ItWasOtherBuilding)
		{
			UpgradeInProgressPanelIsActive = false;
			if (SlotList[SlotIndexSelectedByPlayer].Level == 0)
			{
				ShowBuildingsList();
			}
			else
			{
				ShowUpgradePanel();
			}
		}
	}

	/// <summary>
	/// When no index is known, falls back to the first slot in building state; nothing happens if
	/// there is none. The tutorial advances only when a build finishes unforced in game mode.
	/// </summary>
	public void CompleteBuilding(bool Forced = true)
	{
		if (SlotBeingBuiltIndex == -1)
		{
			SlotBeingBuiltIndex = GetSlotIndexWithBuildingInProgress();
		}
		if (SlotBeingBuiltIndex > -1)
		{
			BaseSlot baseSlot = SlotList[SlotBeingBuiltIndex];
			BaseSlotActivityHandler componentInChildren = baseSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			componentInChildren.CompleteBuilding(Forced);
			SetActiveSlotHaveChanged();
			if (ControllerMode == BaseControllerMode.MODE_GAME && !TutorialSeen && !Forced)
			{
				TutorialHandler.AdvanceToNextState();
			}
		}
	}

	/// <summary>
	/// Before the tutorial, any BUILDING_STANDARD_A slot whose state is nonzero takes the tutorial
	/// slot id.
	/// </summary>
	private void CheckBaseSlotsBeforeTutorial()
	{
		if (GetTutorialSeen())
		{
			return;
		}
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.State != 0 && slot.BuildingType == BaseBuildingType.BUILDING_STANDARD_A && slot.Id != BaseBuildingConfig.Instance.TutorialStandardSlotId)
			{
				slot.Id = BaseBuildingConfig.Instance.TutorialStandardSlotId;
			}
		}
	}

	/// <summary>
	/// Rebuilds SlotList from configuration, keeping enabled slots whose tier is at most
	/// CurrentTier. Saved data is then laid over it, and a prefab is instantiated and placed for
	/// each standard slot. Each slot object is parented under this object and activated. A slot in
	/// building state becomes the one being built.
	/// </summary>
	public void ActivateBaseSlots()
	{
		SlotList.Clear();
		for (int i = 0; i < BaseBuildingConfig.Instance.SlotsConfiguration.Length; i++)
		{
			SlotConfig slotConfig = BaseBuildingConfig.Instance.SlotsConfiguration[i];
			if (slotConfig.Enabled && slotConfig.Tier <= CurrentTier)
			{
				// The configuration index becomes the slot id. Other methods index SlotList by id,
				// and the two match only while no earlier configuration entry is skipped.
				BaseSlot item = new BaseSlot(i, slotConfig, ControllerMode == BaseControllerMode.MODE_MENU && BaseBuildingConfig.Instance.BaseInMenuSlotsPositionOffset != Vector3.zero);
				SlotList.Add(item);
			}
		}
		LoadBaseData();
		Vector3 zero = Vector3.zero;
		if (ControllerMode == BaseControllerMode.MODE_MENU)
		{
			// In menu mode every slot is shifted by the offset from the menu base object to the
			// configured base center, plus 17.09 upward.
			zero = BaseBuildingConfig.Instance.BaseCenter - GameObject.Find("SpaceBaseInMenu").transform.position;
		}
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.Type == BaseSlotType.TYPE_STANDARD)
			{
				slot.Object = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(BaseBuildingConfig.Instance.StandardSlotPrefabPath));
			}
			slot.Object.transform.position = slot.Position;
			slot.Object.transform.rotation = Quaternion.Euler(slot.Rotation);
			foreach (Transform item in slot.Object.transform)
			{
				if (item.gameObject.name.Equals("Debugs"))
				{
					item.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
				}
			}
			// Outside game mode, the "Buildings" or "Tower" child's mesh is hidden and both it and
			// the slot move to the Default layer.
			if (ControllerMode != 0)
			{
				GameObject gameObject = null;
				foreach (Transform item2 in slot.Object.transform)
				{
					if (item2.gameObject.name.Equals("Buildings") || item2.gameObject.name.Equals("Tower"))
					{
						gameObject = item2.gameObject;
						break;
					}
				}
				if (gameObject != null)
				{
					slot.Object.layer = LayerMask.NameToLayer("Default");
					gameObject.layer = LayerMask.NameToLayer("Default");
					gameObject.GetComponent<MeshRenderer>().enabled = false;
				}
			}
			slot.Object.transform.SetParent(base.gameObject.transform, true);
			BaseSlotActivityHandler component = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			component.Id = slot.Id;
			// A build left running at save time is tracked again, so UpgradeBuilding keeps
			// refusing a second one.
			if (slot.State == BaseSlotState.STATE_BUILDING)
			{
				SlotBeingBuiltIndex = slot.Id;
			}
			if (ControllerMode == BaseControllerMode.MODE_MENU)
			{
				slot.Object.transform.position = slot.Position - zero + new Vector3(0f, 17.09f, 0f);
				MeshRenderer component2 = component.gameObject.GetComponent<MeshRenderer>();
				component2.material = BaseBuildingConfig.Instance.BaseInMenuOverrideMaterial;
				BoxCollider component3 = component.gameObject.GetComponent<BoxCollider>();
				if (component3 != null)
				{
					component3.enabled = false;
				}
			}
			component.Activate();
		}
		// Closes a pause that was saved without an end: the end becomes the start plus
		// InterruptedPauseSeconds, but never later than now. Example: start 1000 and now 1100 give
		// 1300, capped to 1100.
		if (PauseStart != -1 && PauseEnd == -1)
		{
			PauseEnd = PauseStart + InterruptedPauseSeconds;
			long systemTimestamp = Utils.getSystemTimestamp();
			if (PauseEnd > systemTimestamp)
			{
				PauseEnd = systemTimestamp;
			}
		}
	}

	/// <summary>
	/// Skipped in spectator mode. It recomputes the in-game boosts, replaces the saved slot list
	/// wholesale with the current slots, and writes the pause, claim, drone and tutorial fields
	/// before saving.
	/// </summary>
	public void SaveBaseData()
	{
		if (ControllerMode != BaseControllerMode.MODE_SPECTATOR)
		{
			UpdateInGameBuildingAbilities();
			GameData.Instance.GetBaseBuilderData().Slots.Clear();
			foreach (BaseSlot slot in SlotList)
			{
				BaseBuilderSlotData baseBuilderSlotData = new BaseBuilderSlotData();
				baseBuilderSlotData.FillInWithSlotData(slot);
				GameData.Instance.GetBaseBuilderData().Slots.Add(baseBuilderSlotData);
			}
			GameData.Instance.GetBaseBuilderData().PauseStart = PauseStart;
			GameData.Instance.GetBaseBuilderData().PauseEnd = PauseEnd;
			GameData.Instance.GetBaseBuilderData().LastClaimedResultTime = LastClaimedResultTime;
			GameData.Instance.GetBaseBuilderData().DroneActiveStart = DroneActiveStart;
			GameData.Instance.GetBaseBuilderData().DroneActiveEnd = DroneActiveEnd;
			GameData.Instance.GetBaseBuilderData().TutorialSeen = TutorialSeen;
			GameData.Instance.savePlayerData();
		}
	}

	/// <summary>
	/// Applies saved data to the slot with the same id; a saved id with no matching slot is
	/// ignored. Each type that is not BUILDING_NONE is added to AlreadyBuilt.
	/// </summary>
	private void OverwriteSlotData(BaseBuilderSlotData SavedSlot)
	{
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.Id == SavedSlot.Id)
			{
				slot.OverwriteSlotData(SavedSlot);
				if (slot.BuildingType != 0)
				{
					AlreadyBuilt.Add(slot.BuildingType);
				}
			}
		}
	}

	/// <summary>
	/// With DoNotLoadSavedData the fresh configured slots are saved over the stored ones. The
	/// method returns before reading the pause, claim, drone and tutorial fields, so those keep
	/// their defaults.
	/// </summary>
	private void LoadBaseData()
	{
		if (DoNotLoadSavedData)
		{
			SaveBaseData();
			return;
		}
		if (GameData.Instance.GetBaseBuilderData().Slots.Count > 0)
		{
			foreach (BaseBuilderSlotData slot in GameData.Instance.GetBaseBuilderData().Slots)
			{
				OverwriteSlotData(slot);
			}
		}
		PauseStart = GameData.Instance.GetBaseBuilderData().PauseStart;
		PauseEnd = GameData.Instance.GetBaseBuilderData().PauseEnd;
		LastClaimedResultTime = GameData.Instance.GetBaseBuilderData().LastClaimedResultTime;
		DroneActiveStart = GameData.Instance.GetBaseBuilderData().DroneActiveStart;
		DroneActiveEnd = GameData.Instance.GetBaseBuilderData().DroneActiveEnd;
		TutorialSeen = GameData.Instance.GetBaseBuilderData().TutorialSeen;
	}

	/// <summary>
	/// Game mode only. Finds a LevelController if one is missing. Once one exists, a non-null
	/// PlayerObject is replaced with LevelController.Instance.player.
	/// </summary>
	private void CheckingForNecessaryObjectsInUpdate()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME)
		{
			if (LevelController == null)
			{
				LevelController = UnityEngine.Object.FindObjectOfType<global::LevelController>();
			}
			if (PlayerObject != null && LevelController != null)
			{
				PlayerObject = global::LevelController.Instance.player;
			}
		}
	}

	/// <summary>
	/// Each frame refreshes references and, in menu mode, updates the hint and applies the
	/// throttle. It turns slot colliders on once they are requested and the player is clear of
	/// every slot, then finishes any saved pause. Finally it ticks each activated slot, pays out
	/// offline production once and refreshes the upgrade-in-progress panel.
	/// </summary>
	private void Update()
	{
		if (!GetEnabled())
		{
			return;
		}
		CheckingForNecessaryObjectsInUpdate();
		if (SlotList.Count == 0)
		{
			return;
		}
		if (ControllerMode == BaseControllerMode.MODE_MENU)
		{
			UpdateMenu();
			UpdateBaseInMenuShown();
			MenuModeCurrentDeltaTime += Time.deltaTime;
			// The remainder carries over. Example: frames of 0.6 s and 0.6 s reach 1.2, the slots
			// tick once, and 0.2 is kept.
			if (MenuModeCurrentDeltaTime >= MenuModeMaxUpdateTime)
			{
				MenuModeCurrentDeltaTime -= MenuModeMaxUpdateTime;
			}
			else
			{
				return;
			}
		}
		if (ControllerMode == BaseControllerMode.MODE_GAME && TurnOnSlotColliders && CanSlotCollidersBeTurnedOn())
		{
			TurnOnSlotColliders = false;
			SetSlotColliders(true);
		}
		PauseResumeHandlingInUpdate();
		foreach (BaseSlot item in SlotList)
		{
			BaseSlotActivityHandler componentInChildren = item.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			if (componentInChildren.IsActivated)
			{
				// Spectator mode ticks buildings on the first pass only; the flag is set after the
				// loop.
				if (ControllerMode == BaseControllerMode.MODE_SPECTATOR && !BuildingsUpdatedInSpectatorMode)
				{
					componentInChildren.BuildingUpdate();
				}
				else if (ControllerMode != BaseControllerMode.MODE_SPECTATOR)
				{
					componentInChildren.BuildingUpdate();
				}
				// Menu mode uses the simpler grinding tick, and only after the tutorial. Game mode
				// passes processOfflineResources.
				if (ControllerMode == BaseControllerMode.MODE_MENU && TutorialSeen)
				{
					componentInChildren.SimpleGrindingUpdate();
				}
				if (ControllerMode == BaseControllerMode.MODE_GAME)
				{
					componentInChildren.GrindingUpdate(processOfflineResources);
				}
			}
		}
		if (ControllerMode == BaseControllerMode.MODE_SPECTATOR && !BuildingsUpdatedInSpectatorMode)
		{
			BuildingsUpdatedInSpectatorMode = true;
		}
		if (ControllerMode == BaseControllerMode.MODE_GAME && processOfflineResources)
		{
			if (CurrentResourceProduced.Count > 0)
			{
				foreach (KeyValuePair<BuildingResourceType, int> item2 in CurrentResourceProduced)
				{
					BuildingResourceType key = item2.Key;
					int value = item2.Value;
					// Without AutoResourcePickup each queued amount is capped at storage capacity.
					// Example: 700 queued with capacity 500 pays 500.
					if (value > 0)
					{
						if (AutoResourcePickup)
						{
							AddAmountOfResourceToPlayer(key, value, -1);
						}
						else
						{
							int maximumStorageCapacity = GetMaximumStorageCapacity(key);
							AddAmountOfResourceToPlayer(key, Mathf.Min(value, maximumStorageCapacity), -1);
						}
					}
				}
				CurrentResourceProduced.Clear();
			}
			processOfflineResources = false;
		}
		UpdateUpgradeInProgressPanel();
	}

	/// <summary>
	/// The action runs only in game mode and while no realtime attack is flagged.
	/// </summary>
	private void BuildingTypewriterUpdate(int SlotIndexSelectedByPlayer)
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME && !BaseIsUnderRealtimeAttack)
		{
			OnBuildingTypewriterUpdateAction();
		}
	}

	/// <summary>
	/// In game mode, with both pause timestamps set, each activated slot runs PostPauseUpdate. The
	/// timestamps are then cleared and saved, so this happens once per pause. In menu mode they
	/// stay set until a game-mode Update. Slots whose object is gone are skipped.
	/// </summary>
	private void PauseResumeHandlingInUpdate()
	{
		if (ControllerMode == BaseControllerMode.MODE_SPECTATOR)
		{
			return;
		}
		bool flag = false;
		foreach (BaseSlot item in SlotList)
		{
			if (!(item.Object.gameObject != null))
			{
				continue;
			}
			BaseSlotActivityHandler componentInChildren = item.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			if (componentInChildren.IsActivated && ControllerMode == BaseControllerMode.MODE_GAME && PauseStart != -1 && PauseEnd != -1)
			{
				flag = true;
				componentInChildren.PostPauseUpdate();
			}
		}
		if (flag)
		{
			PauseStart = -1L;
			PauseEnd = -1L;
			SaveBaseData();
		}
	}

	/// <summary>
	/// Returns 0 when the level may be built, and the required player level when the player is
	/// below it. Returns -1 when the level is not listed or the level count differs from
	/// MaximumBuildLevel. A requirement of 0 means none. Example: requirement 8 at player level 5
	/// returns 8.
	/// </summary>
	public int CheckBuildingUpgradeByPlayerLevelAvailability(BuildingConfig BuildingCfg, int LevelToCheck)
	{
		if (BuildingCfg.Enabled && BuildingCfg.MaximumBuildLevel == BuildingCfg.BuildLevels.Count)
		{
			int playerLevel = GameData.Instance.getPlayerLevel();
			foreach (BuildingLevelConfig buildLevel in BuildingCfg.BuildLevels)
			{
				if (buildLevel.Level == LevelToCheck)
				{
					if (buildLevel.MinimumPlayerLevel == 0 || buildLevel.MinimumPlayerLevel <= playerLevel)
					{
						return 0;
					}
					return buildLevel.MinimumPlayerLevel;
				}
			}
			return -1;
		}
		return -1;
	}

	/// <summary>
	/// Looks up the price of LevelToCheck through the selected slot's handler, so a slot must be
	/// selected. Coins and crystals must both cover the price; any configuration mismatch returns
	/// false.
	/// </summary>
	public bool CheckBuildingUpgradeByCoinsAndResourcesAvailability(BuildingConfig BuildingCfg, int LevelToCheck)
	{
		int crystals = GameData.Instance.getCrystals();
		int coins = GameData.Instance.getCoins();
		if (BuildingCfg.Enabled && BuildingCfg.BuildPrices.Count > 0)
		{
			BaseSlotActivityHandler componentInChildren = SlotList[SlotIndexSelectedByPlayer].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			int BuildPriceCfgLevel = 0;
			componentInChildren.FindBuildPriceCfgLevel(out BuildPriceCfgLevel, LevelToCheck);
			if (BuildingCfg.BuildPricesAsArray.Length > 0 && BuildPriceCfgLevel >= 1 && BuildPriceCfgLevel <= BuildingCfg.BuildPricesAsArray.Length)
			{
				if (coins >= BuildingCfg.BuildPricesAsArray[BuildPriceCfgLevel - 1].CoinAmount && crystals >= BuildingCfg.BuildPricesAsArray[BuildPriceCfgLevel - 1].CrystalAmount)
				{
					return true;
				}
				return false;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Counts duplicates, so two buildings of one type give 2.
	/// </summary>
	public int GetAlreadyBuiltNumber(BaseBuildingType TypeToCount)
	{
		int num = 0;
		foreach (BaseBuildingType item in AlreadyBuilt)
		{
			if (item == TypeToCount)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Removes only the first matching entry. The break is required, because removing from a List
	/// inside its foreach makes the next iteration throw.
	/// </summary>
	public void RemoveFromAlreadyBuilt(BaseBuildingType TypeToRemove)
	{
		int num = -1;
		foreach (BaseBuildingType item in AlreadyBuilt)
		{
			num++;
			if (item == TypeToRemove)
			{
				AlreadyBuilt.RemoveAt(num);
				break;
			}
		}
	}

	/// <summary>
	/// Has an effect only before the tutorial has been seen.
	/// </summary>
	public void DeactivateAllSlots()
	{
		if (!TutorialSeen)
		{
			foreach (BaseSlot slot in SlotList)
			{
				BaseSlotActivityHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
				componentInChildren.DeactivateSelectedBuildingSlot();
			}
		}
	}

	public void CrystalsAmountIncreasedFX()
	{
		if (CrystalsCurrencyEffectsHandler != null)
		{
			CrystalsCurrencyEffectsHandler.CurrencyAmountIncreased();
		}
	}

	public void CrystalsAmountDecreesedFX()
	{
		if (CrystalsCurrencyEffectsHandler != null)
		{
			CrystalsCurrencyEffectsHandler.CurrencyAmountDecreased();
		}
	}

	public void GemsAmountIncreesedFX()
	{
		if (GemsCurrencyEffectsHandler != null)
		{
			GemsCurrencyEffectsHandler.CurrencyAmountIncreased();
		}
	}

	public void GemsAmountDecreesedFX()
	{
		if (GemsCurrencyEffectsHandler != null)
		{
			GemsCurrencyEffectsHandler.CurrencyAmountDecreased();
		}
	}

	/// <summary>
	/// Records the pause start and saves. The end comes from ResumeBase or, after a restart, from
	/// ActivateBaseSlots.
	/// </summary>
	private void PauseBase()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME || ControllerMode == BaseControllerMode.MODE_MENU)
		{
			PauseStart = Utils.getSystemTimestamp();
			SaveBaseData();
		}
	}

	private void ResumeBase()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME || ControllerMode == BaseControllerMode.MODE_MENU)
		{
			PauseEnd = Utils.getSystemTimestamp();
			SaveBaseData();
		}
	}

	/// <summary>
	/// Marks the tutorial as seen and grants 50 crystals, without calling SaveBaseData.
	/// </summary>
	public void UnlockBase()
	{
		TutorialSeen = true;
		GameData.Instance.addCrystals(50, "Base");
		CrystalsReachTopBar(50);
	}

	private void LockBase()
	{
		TutorialSeen = false;
		SaveBaseData();
	}

	/// <summary>
	/// A piecewise linear gem price for remaining time. Zero seconds cost 0, and up to one minute
	/// costs 1. Above that the price rises to about 20 at one hour, to about 260 at one day, and
	/// then by about 123 per extra day. The result is scaled by "HCAmountFromSecondsMultiplier" and
	/// rounded. Example: 1800 s gives 1740 × 0.0053672316 + 1 ≈ 10.34, which rounds to 10.
	/// </summary>
	public int GetHCAmountFromSeconds(int Seconds)
	{
		float num = -1f;
		num = ((Seconds != 0) ? ((Seconds > 0 && Seconds <= 60) ? 1f : ((Seconds > 60 && Seconds <= 3600) ? ((float)(Seconds - 60) * 0.0053672316f + 1f) : ((Seconds > 3600 && Seconds <= 86400) ? ((float)(Seconds - 3600) * 0.0028985508f + 20f) : ((Seconds > 86400) ? ((float)(Seconds - 86400) * 0.0014274692f + 260f) : (-1f))))) : 0f);
		float resourceAttribute = SWRVE.GetResourceAttribute<float>("BaseBuilding", "HCAmountFromSecondsMultiplier", 1f);
		return Mathf.RoundToInt(num * resourceAttribute);
	}

	/// <summary>
	/// Uses the same curve as GetHCAmountFromSeconds, scaled by the crafting multiplier attribute
	/// instead.
	/// </summary>
	public int GetCraftingHCAmountFromSeconds(int Seconds)
	{
		float num = -1f;
		num = ((Seconds != 0) ? ((Seconds > 0 && Seconds <= 60) ? 1f : ((Seconds > 60 && Seconds <= 3600) ? ((float)(Seconds - 60) * 0.0053672316f + 1f) : ((Seconds > 3600 && Seconds <= 86400) ? ((float)(Seconds - 3600) * 0.0028985508f + 20f) : ((Seconds > 86400) ? ((float)(Seconds - 86400) * 0.0014274692f + 260f) : (-1f))))) : 0f);
		float resourceAttribute = SWRVE.GetResourceAttribute<float>("BaseBuilding", "CraftingHCAmountFromSecondsMultiplier", 1f);
		return Mathf.RoundToInt(num * resourceAttribute);
	}

	/// <summary>
	/// An unknown unit returns 0. Example: 2 hours gives 7200.
	/// </summary>
	public int TimeUnitToSeconds(TimeUnit TimeUnit, int TimeUnitsAmount)
	{
		int result = 0;
		switch (TimeUnit)
		{
		case TimeUnit.TIMEUNIT_SECOND:
			result = TimeUnitsAmount;
			break;
		case TimeUnit.TIMEUNIT_MINUTE:
			result = 60 * TimeUnitsAmount;
			break;
		case TimeUnit.TIMEUNIT_HOUR:
			result = 3600 * TimeUnitsAmount;
			break;
		case TimeUnit.TIMEUNIT_DAY:
			result = 86400 * TimeUnitsAmount;
			break;
		}
		return result;
	}

	/// <summary>
	/// Example: 3 per 1 hour gives 3 / 3600 ≈ 0.00083 per second.
	/// </summary>
	public float GrindAmountPerSecond(TimeUnit TimeUnit, int TimeUnitsAmount, float AmountPerTimeUnit)
	{
		int num = 0;
		switch (TimeUnit)
		{
		case TimeUnit.TIMEUNIT_SECOND:
			num = TimeUnitsAmount;
			break;
		case TimeUnit.TIMEUNIT_MINUTE:
			num = 60 * TimeUnitsAmount;
			break;
		case TimeUnit.TIMEUNIT_HOUR:
			num = 3600 * TimeUnitsAmount;
			break;
		case TimeUnit.TIMEUNIT_DAY:
			num = 86400 * TimeUnitsAmount;
			break;
		}
		return AmountPerTimeUnit / (float)num;
	}

	/// <summary>
	/// Returns level -1, an empty name, BUILDING_NONE and time -1 when nothing is being built.
	/// TimeLeft is end minus now and turns negative once the end has passed.
	/// </summary>
	public BuildingBeingBuilt GetBuildingBeingBuilt()
	{
		BuildingBeingBuilt result = default(BuildingBeingBuilt);
		result.Level = -1;
		result.Name = string.Empty;
		result.BuildingType = BaseBuildingType.BUILDING_NONE;
		result.TimeLeft = -1L;
		if (slotBeingBuiltIndex > -1)
		{
			BaseSlot baseSlot = SlotList[slotBeingBuiltIndex];
			result.Level = baseSlot.Level;
			result.BuildingType = baseSlot.BuildingType;
			result.TimeLeft = baseSlot.BuildTimeEnd - Utils.getSystemTimestamp();
			if (baseSlot.BuildingType != 0)
			{
				result.Name = Localizer.text(BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[baseSlot.BuildingType].Name);
			}
		}
		return result;
	}

	/// <summary>
	/// Starts from the configured default capacity, or 100 when the type is not configured. Returns
	/// 0 when BaseBuildingConfig.Instance is null. A slot adds storage only when it is built (Level 1
	/// or more), its storage table length equals MaximumBuildLevel and the entry at Level - 1
	/// matches the slot's level and type.
	/// </summary>
	public int GetMaximumStorageCapacity(BuildingResourceType GrindType)
	{
		int value = 0;
		if (BaseBuildingConfig.Instance == null)
		{
			return value;
		}
		if (!DefaultMaximumResourceCapacityDict.TryGetValue(GrindType, out value))
		{
			value = 100;
		}
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.BuildingType == BaseBuildingType.BUILDING_NONE)
			{
				continue;
			}
			BuildingConfig buildingConfig = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[slot.BuildingType];
			if (buildingConfig.MaximumBuildLevel != buildingConfig.StorageLevels.Count || slot.Level < 1)
			{
				continue;
			}
			BuildingStorageConfig buildingStorageConfig = buildingConfig.StorageLevelsAsArray[slot.Level - 1];
			if (buildingStorageConfig.Level == slot.Level && buildingStorageConfig.GrindType == GrindType)
			{
				value += buildingStorageConfig.GrindStorageCapacity;
				// The break lets at most one slot add capacity. Example: a default of 100 plus a
				// matching slot storing 400 gives 500.
				break;
			}
		}
		return value;
	}

	/// <summary>
	/// Sums, without changing any slot, what each grinding slot with an enabled configuration has
	/// produced. A grinding slot without an object makes the whole result 0.
	/// ClaimCurrentlyGrindedCrystals repeats this calculation and also moves each slot's timing
	/// forward.
	/// </summary>
	public int GetGrindedOffline(BuildingResourceType GrindType)
	{
		int num = 0;
		if (BaseBuildingConfig.Instance == null)
		{
			return num;
		}
		long systemTimestamp = Utils.getSystemTimestamp();
		foreach (BaseSlot slot in SlotList)
		{
			if (!slot.IsGrinding)
			{
				continue;
			}
			bool flag = false;
			BuildingConfig bldCfg = new BuildingConfig();
			foreach (BuildingConfig buildingsConfiguration in BaseBuildingConfig.Instance.BuildingsConfiguration)
			{
				if (!buildingsConfiguration.Enabled)
				{
					continue;
				}
				if (slot.BuildingType == buildingsConfiguration.Type)
				{
					bldCfg = buildingsConfiguration;
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				continue;
			}
			if (slot.Object == null)
			{
				return 0;
			}
			BaseSlotActivityHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			long lastBuildTimeEnd = slot.LastBuildTimeEnd;
			// An upgrade end counts only if it came after grinding began; otherwise the value
			// becomes -1 and the whole span is paid at one level.
			if (slot.GrindTimeStart >= lastBuildTimeEnd)
			{
				lastBuildTimeEnd = -1L;
			}
			int GrindCfgLevel = 0;
			componentInChildren.FindGrindCfgLevel(out GrindCfgLevel);
			// When an upgrade ended during this grind and the grind end time has passed, the part
			// before the upgrade uses one level lower.
			if (lastBuildTimeEnd > 0 && systemTimestamp >= slot.GrindTimeEnd)
			{
				GrindCfgLevel--;
			}
			if (GrindCfgLevel < 0)
			{
				continue;
			}
			// Without an upgrade, only whole cycles count, after subtracting paused time. Example:
			// a 1-hour cycle paying 3, started 10000 s ago with 400 s paused, gives 9600 / 3600 =
			// 2 cycles, or 6 crystals.
			if (lastBuildTimeEnd == -1)
			{
				if (bldCfg.GrindLevelsAsArray.Length > 0 && GrindCfgLevel <= bldCfg.GrindLevelsAsArray.Length)
				{
					int num2 = 0;
					long num3 = systemTimestamp - slot.GrindTimeStart;
					if (slot.GrindPauseTotal > 0)
					{
						num3 -= slot.GrindPauseTotal;
					}
					int num4 = TimeUnitToSeconds(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnit, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnitsAmount);
					long num5 = num3 / num4;
					num2 = (int)num5;
					num += Mathf.FloorToInt(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].AmountPerTime * (float)num2);
				}
				else
				{
					Debug.LogError("Wrong Configuration of GrindLevels...");
				}
			}
			else
			{
				// With an upgrade in between, time before the upgrade end is paid at the rate
				// found above. Time after it is paid at the level found again below. Both parts
				// are prorated per second and truncated. Example: 3 per hour over 1200 s gives 1.
				int num6 = 0;
				if (bldCfg.GrindLevelsAsArray.Length > 0 && GrindCfgLevel <= bldCfg.GrindLevelsAsArray.Length)
				{
					long num7 = lastBuildTimeEnd - slot.GrindTimeStart;
					num6 = (int)((float)GrindAmountPerSecond(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnit, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnitsAmount, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].AmountPerTime) * (float)num7);
				}
				else
				{
					Debug.LogError("Wrong Configuration of BuildTimes...");
				}
				int num8 = 0;
				GrindCfgLevel = 0;
				componentInChildren.FindGrindCfgLevel(out GrindCfgLevel);
				if (bldCfg.GrindLevelsAsArray.Length > 0 && GrindCfgLevel <= bldCfg.GrindLevelsAsArray.Length)
				{
					long num9 = systemTimestamp - lastBuildTimeEnd;
					num8 = (int)((float)GrindAmountPerSecond(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnit, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnitsAmount, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].AmountPerTime) * (float)num9);
				}
				else
				{
					Debug.LogError("Wrong Configuration of BuildTimes...");
				}
				num += num6 + num8;
			}
		}
		return num;
	}

	/// <summary>
	/// Enables or disables health, turret shooting and turret AI on each slot object where these
	/// components are present.
	/// </summary>
	public void SetBuildingsHandlersActive(bool Active)
	{
		foreach (BaseSlot slot in SlotList)
		{
			if (!(slot.Object != null))
			{
				continue;
			}
			HealthHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<HealthHandler>();
			if (componentInChildren != null)
			{
				componentInChildren.enabled = Active;
			}
			TurretShootingHandler componentInChildren2 = slot.Object.gameObject.GetComponentInChildren<TurretShootingHandler>();
			if (componentInChildren2 != null)
			{
				componentInChildren2.enabled = Active;
			}
			TurretAI componentInChildren3 = slot.Object.gameObject.GetComponentInChildren<TurretAI>();
			if (componentInChildren3 != null)
			{
				componentInChildren3.enabled = Active;
			}
		}
	}

	/// <summary>
	/// Resets player, robot and coin-drop boosts to defaults, then applies them per building level. A disabled
	/// building still counts unless DisabilityAffectsIngameParameters is set. With several slots of
	/// one type, the last one wins.
	/// </summary>
	public void UpdateInGameBuildingAbilities()
	{
		GameData.Instance.playerXPBoost = 0f;
		GameData.Instance.playerHPBoost = 0f;
		GameData.Instance.playerArmourTier = 1;
		GameData.Instance.robotDamageBoost = 0f;
		GameData.Instance.robotHPBoost = 0f;
		GameData.Instance.robotTier = 1;
		GameData.Instance.CoinsDropRateBoost = 0f;
		foreach (BaseSlot item in SlotList)
		{
			if (item.BuildingType == BaseBuildingType.BUILDING_NONE)
			{
				continue;
			}
			BuildingConfig buildingConfig = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[item.BuildingType];
			if (!buildingConfig.Enabled || item.BuildingType != buildingConfig.Type || item.Type != 0)
			{
				continue;
			}
			bool flag = true;
			if (buildingConfig.DisabilityAffectsIngameParameters && item.IsDisabled)
			{
				flag = false;
			}
			if (!flag)
			{
				continue;
			}
			if (item.BuildingType == BaseBuildingType.BUILDING_STANDARD_A)
			{
				foreach (BaseBuildingConfigArmoryBuildingParams item2 in BaseBuildingConfig.Instance.ArmoryIngameParams)
				{
					if (item2.Level == item.Level)
					{
						GameData.Instance.playerXPBoost = item2.XPBoost;
						GameData.Instance.playerHPBoost = item2.HPBoost;
						GameData.Instance.playerArmourTier = item2.VisualTier;
						break;
					}
				}
			}
			else if (item.BuildingType == BaseBuildingType.BUILDING_STANDARD_C)
			{
				foreach (BaseBuildingConfigCoinDropBonusParams item3 in BaseBuildingConfig.Instance.CoinDropBonusIngameParams)
				{
					if (item3.Level == item.Level)
					{
						GameData.Instance.CoinsDropRateBoost = item3.CoinDropBonus;
						break;
					}
				}
			}
			else
			{
				if (item.BuildingType == BaseBuildingType.BUILDING_STANDARD_D)
				{
					continue;
				}
				if (item.BuildingType == BaseBuildingType.BUILDING_STANDARD_E)
				{
					foreach (BaseBuildingConfigRobotWorkshopParams item4 in BaseBuildingConfig.Instance.RobotWorkshopIngameParams)
					{
						if (item4.Level == item.Level)
						{
							GameData.Instance.robotDamageBoost = item4.DamageBoost;
							GameData.Instance.robotHPBoost = item4.HPBoost;
							GameData.Instance.robotTier = item4.VisualTier;
							break;
						}
					}
				}
			}
		}
	}

	public string GetBuildingNameFromBuildingType(BaseBuildingType BuildingType)
	{
		if (BuildingType != 0)
		{
			return Localizer.text(BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[BuildingType].Name);
		}
		return string.Empty;
	}

	/// <summary>
	/// Places a building without the normal build flow. BUILDING_NONE, level 0 or less, a missing
	/// configuration or a disabled one all return false. A slot already holding the type is reused;
	/// otherwise the first empty standard slot outside the two tutorial ids is used. Returns true
	/// only when the handler creates the building. Trophies are then re-evaluated, and in game mode
	/// an optional popup shows the name and level.
	/// </summary>
	public bool AddBuildingAtLevel(BaseBuildingType BuildingType, int Level, bool ShowUpgradeBadge = false)
	{
		if (BuildingType == BaseBuildingType.BUILDING_NONE)
		{
			return false;
		}
		int num = -1;
		if (Level > 0)
		{
			BuildingConfig buildingConfig;
			if (!BaseBuildingConfig.Instance.BuildingsConfigurationDictionary.TryGetValue(BuildingType, out buildingConfig) || buildingConfig.Type == BuildingType && !buildingConfig.Enabled)
			{
				return false;
			}
			foreach (BaseSlot slot in SlotList)
			{
				if (slot.BuildingType == BuildingType)
				{
					num = slot.Id;
					break;
				}
			}
			// These two slot ids are never chosen as the empty slot here.
			List<int> list = new List<int>
			{
				BaseBuildingConfig.Instance.TutorialStandardSlotId,
				BaseBuildingConfig.Instance.TutorialSecondStandardSlotId
			};
			if (num == -1)
			{
				foreach (BaseSlot slot2 in SlotList)
				{
					if (slot2.Type == BaseSlotType.TYPE_STANDARD && slot2.State == BaseSlotState.STATE_EMPTY && !list.Contains(slot2.Id))
					{
						num = slot2.Id;
						break;
					}
				}
			}
			if (num >= 0)
			{
				BaseSlotActivityHandler componentInChildren = SlotList[num].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
				if (componentInChildren.CreateBuilding(BuildingType, Level))
				{
					if (ShowUpgradeBadge && ControllerMode == BaseControllerMode.MODE_GAME)
					{
						ShowBuildingCompletePopup(GetBuildingNameFromSlotId(num).ToUpper() + " " + string.Format(Localizer.text("BASE_BUILD_LEVEL"), Level));
					}
					TrophiesManager.RetroactivelyActivateBaseBuildingTrophies();
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the name from the last slot with that id, or an empty string when none matches.
	/// </summary>
	public string GetBuildingNameFromSlotId(int SlotId)
	{
		string result = string.Empty;
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.Id == SlotId)
			{
				result = GetBuildingNameFromBuildingType(slot.BuildingType);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns -1 when no slot has that id.
	/// </summary>
	public int GetBuildingLevelFromSlotId(int SlotId)
	{
		int result = -1;
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.Id == SlotId)
			{
				result = slot.Level;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Opens a popup offering the missing crystals for gems. Its buy button calls BuyResourcesForHC
	/// with the same amount and type, while the other button and the back button close it. The
	/// open-panel count goes up here and down on close.
	/// </summary>
	public void ShowNotEnoughResourcesPopup(int CrystalsAmount, BaseBuildingType BuildingType)
	{
		BaseBuildingPopup.AutoCloseOnButtonClick = false;
		BaseBuildingPopup.ShowPopup(Localizer.text("BASE_BUILD_NOT_ENOUGH_CRYSTALS"), string.Format(Localizer.text("BASE_BUILD_BUY_CRYSTALS_TO_BUILD"), "<color=#00ffffff>" + GetBuildingNameFromBuildingType(BuildingType).ToUpper()) + "</color>", "BaseBuildingNotEnoughResourcesPopup", string.Format(Localizer.text("BASE_BUILD_BUY_FOR"), ResourceToHc(CrystalsAmount)), Localizer.text("BASE_BUILD_OTHER_TIME"), string.Empty, string.Empty, false, false, false, delegate
		{
			BuyResourcesForHC(CrystalsAmount, BuildingType);
		}, delegate
		{
			CloseNotEnoughResourcesPopup();
		});
		BaseBuildingPopup.ShowResourcesInTheMiddle(CrystalsAmount);
		AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseNotEnoughResourcesPopup);
		SetOnUiPanelIsShownAction(true);
	}

	public void ShowNotEnoughResourcesForUpgradePopup(int CrystalsAmount, BaseBuildingType BuildingType)
	{
		BaseBuildingPopup.AutoCloseOnButtonClick = false;
		BaseBuildingPopup.ShowPopup(Localizer.text("BASE_BUILD_NOT_ENOUGH_CRYSTALS"), string.Format(Localizer.text("BASE_BUILD_BUY_CRYSTALS_TO_UPGRADE"), "<color=#00ffffff>" + GetBuildingNameFromBuildingType(BuildingType).ToUpper()) + "</color>", "BaseBuildingNotEnoughResourcesPopup", string.Format(Localizer.text("BASE_BUILD_BUY_FOR"), ResourceToHc(CrystalsAmount)), Localizer.text("BASE_BUILD_OTHER_TIME"), string.Empty, string.Empty, false, false, false, delegate
		{
			BuyUpgradeResourcesForHC(CrystalsAmount, BuildingType);
		}, delegate
		{
			CloseNotEnoughResourcesForUpgradePopup();
		});
		BaseBuildingPopup.ShowResourcesInTheMiddle(CrystalsAmount);
		AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseNotEnoughResourcesForUpgradePopup);
		SetOnUiPanelIsShownAction(true);
	}

	public void CloseNotEnoughResourcesPopup()
	{
		BaseBuildingPopup.ClosePopup();
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		SetOnUiPanelIsShownAction(false);
	}

	public void CloseNotEnoughResourcesForUpgradePopup()
	{
		BaseBuildingPopup.ClosePopup();
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		SetOnUiPanelIsShownAction(false);
	}

	/// <summary>
	/// With enough gems, converts gems to crystals, saves, and closes the popup. If the upgrade
	/// panel is open, it then calls its AutoUpgradePress so the upgrade continues. Otherwise it
	/// closes the popup and opens the gem shop on section 2 with a full-black background.
	/// </summary>
	public void BuyUpgradeResourcesForHC(int ResourcesToGet, BaseBuildingType BuildingType)
	{
		int num = ResourceToHc(ResourcesToGet);
		int gems = GameData.Instance.getGems();
		if (gems >= num)
		{
			GameData.Instance.addCrystals(ResourcesToGet, "Base");
			GameData.Instance.spendGems(num);
			GameData.Instance.savePlayerData();
			SWRVE.SendUserAttributes();
			SWRVE.SendPurchase("Base_HCToResource", "HC", num, 1);
			GemsAmountDecreesedFX();
			ResourceAmountTextUpdate();
			GemsAmountTextUpdate();
			BaseBuildingPopup.ClosePopup();
			AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
			SetOnUiPanelIsShownAction(false);
			if (UpgradePanelIsActive)
			{
				BaseBuildingPanel component = UpgradeBuildingPanel.GetComponent<BaseBuildingPanel>();
				if (component != null)
				{
					component.AutoUpgradePress();
				}
			}
		}
		else
		{
			BaseBuildingPopup.ClosePopup();
			AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
			SetOnUiPanelIsShownAction(false);
			SetGemsShopBackgroundFullBlack();
			ShowGemsShop(2);
		}
	}

	/// <summary>
	/// Follows the same flow as BuyUpgradeResourcesForHC; on success it clicks the building again
	/// in the list through AutoBuyBuildingClick.
	/// </summary>
	public void BuyResourcesForHC(int ResourcesToGet, BaseBuildingType BuildingType)
	{
		int num = ResourceToHc(ResourcesToGet);
		int gems = GameData.Instance.getGems();
		if (gems >= num)
		{
			GameData.Instance.addCrystals(ResourcesToGet, "Base");
			GameData.Instance.spendGems(num);
			GameData.Instance.savePlayerData();
			SWRVE.SendUserAttributes();
			SWRVE.SendPurchase("Base_HCToResource", "HC", num, 1);
			GemsAmountDecreesedFX();
			ResourceAmountTextUpdate();
			GemsAmountTextUpdate();
			BaseBuildingPopup.ClosePopup();
			AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
			SetOnUiPanelIsShownAction(false);
			BuildingsScroll.GetComponent<BaseBuildingBuildingScrollHandler>().AutoBuyBuildingClick(BuildingType);
		}
		else
		{
			BaseBuildingPopup.ClosePopup();
			AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
			SetOnUiPanelIsShownAction(false);
			SetGemsShopBackgroundFullBlack();
			ShowGemsShop(2);
		}
	}

	/// <summary>
	/// The gem cost rounds up. Example: with the default 31 crystals per gem, 100 crystals cost
	/// ceil(3.23) = 4 gems.
	/// </summary>
	public int ResourceToHc(int CrystalsAmount)
	{
		double resourceAttribute = SWRVE.GetResourceAttribute<int>("BaseBuilding", "ResourcePerHC", 31);
		int result = (int)Math.Ceiling((double)CrystalsAmount / resourceAttribute);
		return result;
	}

	public void SetGemsShopBackgroundFullBlack()
	{
		GemsShopBackgroundFullBlack = true;
	}

	/// <summary>
	/// Does nothing before the tutorial is seen or without a shop panel. Only an opening that
	/// activates the panel raises the panel count, registers the back button and clears the
	/// full-black flag. Section 0 leaves the scroll position unchanged.
	/// </summary>
	public void ShowGemsShop(int SectionToSnapTo = 0)
	{
		if (!(GemsShopPanel != null) || !TutorialSeen)
		{
			return;
		}
		BaseShpPanelSnapHandler component = GemsShopPanel.GetComponent<BaseShpPanelSnapHandler>();
		if (!GemsShopPanel.activeInHierarchy)
		{
			GemsShopPanel.SetActive(true);
			SetOnUiPanelIsShownAction(true);
			AndroidBackButtonManager.Instance.SetAndroidBackButton(HideGemsShop);
			GemsShopBackgroundFullBlack = false;
		}
		if (SectionToSnapTo > 0)
		{
			component.SnapTo(SectionToSnapTo);
		}
	}

	public void HideGemsShop()
	{
		if ((bool)GemsShopPanel)
		{
			GemsShopPanel.SetActive(false);
			SetOnUiPanelIsShownAction(false);
			AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
			GemsAmountTextUpdate();
			ResourceAmountTextUpdate();
			UnPauseGameAfterPurchaseinBase();
		}
	}

	public void RestoreCurrenciesPanel()
	{
		if (CurrenciesPanel != null)
		{
			CurrenciesPanel.GetComponent<BaseBuildingCurrenciesPanelHandler>().Restore();
		}
	}

	public void HideCurrenciesPanel()
	{
		if (CurrenciesPanel != null)
		{
			CurrenciesPanel.GetComponent<BaseBuildingCurrenciesPanelHandler>().Hide();
		}
	}

	private void SetSlotColliders(bool enableColliders)
	{
		for (int i = 0; i < SlotList.Count; i++)
		{
			BaseSlotActivityHandler componentInChildren = SlotList[i].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			BoxCollider component = componentInChildren.gameObject.GetComponent<BoxCollider>();
			if ((bool)component)
			{
				component.enabled = enableColliders;
			}
		}
	}

	/// <summary>
	/// Returns false as soon as the player passes any slot's proximity check. Update retries every
	/// frame until this returns true.
	/// </summary>
	private bool CanSlotCollidersBeTurnedOn()
	{
		for (int i = 0; i < SlotList.Count; i++)
		{
			BaseSlotActivityHandler componentInChildren = SlotList[i].Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			if (componentInChildren.ProximityCheck(PlayerObject.transform.position))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Shows only in game mode, and during the tutorial only while its state is below 225. The
	/// popup is switched off and on again so it restarts even when already visible.
	/// </summary>
	public void ShowBuildingCompletePopup(string BuildingNameAndLevelString)
	{
		if ((TutorialSeen || !(TutorialHandler != null) || TutorialHandler.GetTutorialState() < 225) && ControllerMode == BaseControllerMode.MODE_GAME)
		{
			BaseBuildingObjectivePopup.SetActive(false);
			BaseBuildingObjectivePopup.GetComponent<BaseBuildingObjectivePopup>().SetPopupContents(Localizer.text("BASE_BUILD_COMPLETE"), BuildingNameAndLevelString);
			BaseBuildingObjectivePopup.SetActive(true);
			if (BuildingCompletedSound != 0)
			{
				AudioManager.Instance.playSound(BuildingCompletedSound);
			}
		}
	}

	/// <summary>
	/// Game mode only, while the level is not running: resumes the game through the pause handler
	/// on the "PauseBase" object.
	/// </summary>
	public void UnPauseGameAfterPurchaseinBase()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME && !(LevelController == null) && !LevelController.gameRunning)
		{
			GameObject gameObject = GameObject.Find("PauseBase");
			if (gameObject != null)
			{
				gameObject.GetComponent<PauseScreenHandler>().SetIsPaused(false);
				gameObject.GetComponent<PauseScreenHandler>().resumeGame();
			}
		}
	}

	public int GetSlotIndexSelectedByPlayer()
	{
		return SlotIndexSelectedByPlayer;
	}

	public void SetPreviousSlotIndexSelectedByPlayer(int NewPreviousSlotIndexSelectedByPlayer)
	{
		PreviousSlotIndexSelectedByPlayer = NewPreviousSlotIndexSelectedByPlayer;
	}

	/// <summary>
	/// Notifies listeners first. A value of -1 also clears every panel flag that the panel methods
	/// read.
	/// </summary>
	public void SetSlotIndexSelectedByPlayer(int NewSlotIndexSelectedByPlayer)
	{
		SlotIndexSelectedByPlayer = NewSlotIndexSelectedByPlayer;
		OnSlotIndexSelectedByPlayerChangedAction(NewSlotIndexSelectedByPlayer);
		if (NewSlotIndexSelectedByPlayer == -1)
		{
			SetBuildingListPanelIsActive(false);
			SetUpgradePanelIsActive(false);
			SetRepairPanelIsActive(false);
			SetMaxPanelIsActive(false);
			UpgradeInProgressPanelIsActive = false;
		}
	}

	public void ResetSlotsSetIsSelected()
	{
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.Object != null)
			{
				BaseSlotActivityHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
				if (componentInChildren != null)
				{
					componentInChildren.ResetSetIsSelected();
				}
			}
		}
	}

	public bool GetIsTutorialTapLocked()
	{
		return IsTutorialTapLocked;
	}

	public void SetIsTutorialTapLocked(bool NewIsTutorialTapLocked)
	{
		IsTutorialTapLocked = NewIsTutorialTapLocked;
	}

	public bool GetIsTutorialSwipeLocked()
	{
		return IsTutorialSwipeLocked;
	}

	public void SetIsTutorialSwipeLocked(bool NewIsTutorialSwipeLocked)
	{
		IsTutorialSwipeLocked = NewIsTutorialSwipeLocked;
	}

	public void SetBaseShaderParams()
	{
		if (ControllerMode != BaseControllerMode.MODE_MENU)
		{
			Shader.SetGlobalFloat("_ATTENUATE", 0f);
			Shader.SetGlobalFloat("_FogRadius", 32f);
			Color value = new Color(0.9f, 0.9f, 0.9f, 0f);
			Shader.SetGlobalColor("_colorEdge", value);
			Shader.SetGlobalColor("_colorCenter", value);
			Shader.SetGlobalColor("_ShadowColor", value);
		}
	}

	public void ResetNumberOfUiPanelIsShownAtTheMoment()
	{
		NumberOfUiPanelIsShownAtTheMoment = 0;
	}

	/// <summary>
	/// Example: opening two panels and closing one leaves 1, so listeners still receive true;
	/// closing the second gives 0 and false. Further closes stay at 0.
	/// </summary>
	public void SetOnUiPanelIsShownAction(bool State)
	{
		if (State)
		{
			NumberOfUiPanelIsShownAtTheMoment++;
		}
		else
		{
			NumberOfUiPanelIsShownAtTheMoment--;
			if (NumberOfUiPanelIsShownAtTheMoment < 0)
			{
				NumberOfUiPanelIsShownAtTheMoment = 0;
			}
		}
		if (OnUiPanelIsShownAction != null)
		{
			if (NumberOfUiPanelIsShownAtTheMoment == 0)
			{
				OnUiPanelIsShownAction(false);
			}
			else
			{
				OnUiPanelIsShownAction(true);
			}
		}
	}

	/// <summary>
	/// Marks the tutorial as unseen, sets crystals to 100, saves, and reloads the current scene so
	/// that Start runs the tutorial setup again.
	/// </summary>
	private void RestartBaseTutorial()
	{
		TutorialSeen = false;
		GameData.Instance.resetCrystals();
		GameData.Instance.addCrystals(100, "Debug");
		ResourceAmountTextUpdate();
		SaveBaseData();
		TransitionManager.Instance.transitionTo(SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Empties every slot in memory and resets each handler, without saving. A later SaveBaseData
	/// writes the empty state.
	/// </summary>
	private void ResetBase()
	{
		slotBeingBuiltIndex = -1;
		SetSlotIndexSelectedByPlayer(-1);
		foreach (BaseSlot slot in SlotList)
		{
			slot.BuildingType = BaseBuildingType.BUILDING_NONE;
			slot.State = BaseSlotState.STATE_EMPTY;
			slot.LastState = BaseSlotState.STATE_EMPTY;
			slot.Level = 0;
			slot.LastLevel = 0;
			slot.MaxLevel = 0;
			slot.BuildTimeEnd = -1L;
			slot.GrindTimeStart = -1L;
			slot.IsGrinding = false;
			slot.GrindTimeEnd = -1L;
			slot.GrindStartOverride = -1L;
			slot.GrindEndOverride = -1L;
			slot.IsDisabled = false;
			BaseSlotActivityHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			componentInChildren.Reset();
		}
		AlreadyBuilt.Clear();
		SetActiveSlotHaveChanged();
	}

	/// <summary>
	/// Resets the slot with the parsed id and saves. Empty or negative input does nothing. Unlike
	/// ResetBase, it clears the pause total, keeps LastLevel and IsDisabled, and removes one
	/// AlreadyBuilt entry.
	/// </summary>
	private void ResetSlot(string SlotId)
	{
		if (SlotId.Length == 0)
		{
			return;
		}
		int intFromArgs = ConsoleManager.getIntFromArgs(SlotId);
		BaseBuildingType baseBuildingType = BaseBuildingType.BUILDING_NONE;
		if (intFromArgs < 0)
		{
			return;
		}
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.Id != intFromArgs)
			{
				continue;
			}
			baseBuildingType = slot.BuildingType;
			slot.BuildingType = BaseBuildingType.BUILDING_NONE;
			slot.State = BaseSlotState.STATE_EMPTY;
			slot.LastState = BaseSlotState.STATE_EMPTY;
			slot.Level = 0;
			slot.MaxLevel = 0;
			slot.BuildTimeEnd = -1L;
			slot.GrindTimeStart = -1L;
			slot.IsGrinding = false;
			slot.GrindTimeEnd = -1L;
			slot.GrindPauseTotal = 0L;
			slot.GrindStartOverride = -1L;
			slot.GrindEndOverride = -1L;
			BaseSlotActivityHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			componentInChildren.Reset();
			if (slotBeingBuiltIndex == intFromArgs)
			{
				slotBeingBuiltIndex = -1;
			}
			if (baseBuildingType != 0)
			{
				RemoveFromAlreadyBuilt(baseBuildingType);
			}
			SaveBaseData();
		}
	}

	/// <summary>
	/// Parses the flag into ShowBaseDebugInfo by reference, then refreshes every slot so it takes
	/// effect.
	/// </summary>
	private void ShowBaseDebug(string args)
	{
		ConsoleManager.getBoolFromArgs(args, ref ShowBaseDebugInfo);
		foreach (BaseSlot slot in SlotList)
		{
			BaseSlotActivityHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			componentInChildren.Refresh();
		}
	}

	private void ResetCrystals()
	{
		GameData.Instance.resetCrystals();
		GameData.Instance.savePlayerData();
		ResourceAmountTextUpdate();
		UpdateBuildingOrUpgradePanels();
	}

	/// <summary>
	/// Negative values are ignored. Otherwise the balance is set to exactly the parsed amount.
	/// </summary>
	private void SetCrystals(string Crystals)
	{
		int intFromArgs = ConsoleManager.getIntFromArgs(Crystals);
		if (intFromArgs >= 0)
		{
			GameData.Instance.resetCrystals();
			CrystalsAmountIncreasedFX();
			GameData.Instance.addCrystals(intFromArgs, "Base");
			GameData.Instance.savePlayerData();
			ResourceAmountTextUpdate();
			UpdateBuildingOrUpgradePanels();
		}
	}

	/// <summary>
	/// Opens only after the tutorial and while the time scale is not 0.
	/// </summary>
	public void ShowExitToMenuPopup()
	{
		if (TutorialSeen && !(Time.timeScale == 0f))
		{
			ExitToMenuPopupScreen.AutoCloseOnButtonClick = false;
			ExitToMenuPopupScreen.ShowPopup(Localizer.text("BASE_BUILD_EXIT_BASE"), Localizer.text("BASE_BUILD_DO_YOU_WANT_2_LEAVE"), "BaseBuildingExitToMenuPopup", Localizer.text("BASE_BUILD_EXIT"), Localizer.text("BASE_BUILD_STAY"), string.Empty, string.Empty, false, false, false, ExitToMenu, DoNotExitToMenu);
			AndroidBackButtonManager.Instance.SetAndroidBackButton(DoNotExitToMenu);
			SetOnUiPanelIsShownAction(true);
			BackToMenuPopupIsActive = true;
		}
	}

	private void DoNotExitToMenu()
	{
		BackToMenuPopupIsActive = false;
		ExitToMenuPopupScreen.ClosePopup();
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		SetOnUiPanelIsShownAction(false);
	}

	/// <summary>
	/// Restores normal time and schedules the storage-full notification before leaving.
	/// </summary>
	public void ExitToMenu()
	{
		if (TutorialSeen)
		{
			Time.timeScale = 1f;
			ScheduleCrystalsNotifications();
			GameData.Instance.exitToMenu();
		}
	}

	public void ClearSLideAction()
	{
		BaseBuildingPinchToZoomAndSlideToMove.ClearSLideAction();
	}

	/// <summary>
	/// After the delay, spawns one flying crystal with a random tilt between -45 and 45 degrees. It
	/// is parented under the menu crystal icon and aimed at it.
	/// </summary>
	private IEnumerator FlyCrystals(int i, float delay)
	{
		yield return new WaitForSeconds(delay);
		float num = UnityEngine.Random.Range(0, 0);
		float num2 = UnityEngine.Random.Range(0, 0);
		float f = UnityEngine.Random.Range(-45, 45);
		Vector3 position = CrystalsTransportObjectStartPositionReference.gameObject.transform.position + new Vector3(num, num2, 0f);
		GameObject gameObject = UnityEngine.Object.Instantiate(FlyingCrystalsPrefab, position, Quaternion.Euler(new Vector3(0f, 0f, f)));
		gameObject.transform.SetParent(CrystalsPanelCrystalsImage.gameObject.transform);
		ResourceFlyToTargetInMenuHandler component = gameObject.GetComponent<ResourceFlyToTargetInMenuHandler>();
		component.SetCurrencyFlyTarget(CrystalsPanelCrystalsImage.gameObject);
		if (i == 0)
		{
			component.OnTrasportCompleteAction += CrystalsReachMenuBar;
		}
		component.Animate();
	}

	/// <summary>
	/// Flies between 5 and 10 crystals, one per 50 claimed, spaced 0.1 s apart. Example: 120 gives
	/// 3, raised to 5, and 1000 gives 20, capped at 10.
	/// </summary>
	private void AnimateNumberOfCrystalsInMenu(int Amount)
	{
		int num = (int)Mathf.Ceil((float)Amount / 50f);
		num = Mathf.Clamp(num, 5, 10);
		for (int i = 0; i < num; i++)
		{
			StartCoroutine(FlyCrystals(i, (float)(i * 10) / 100f));
		}
	}

	/// <summary>
	/// Pays out what GetGrindedOffline reports, using the same per-slot calculation. The total is
	/// capped at storage capacity. Returns early when nothing is ready. A grinding slot without an
	/// object ends the claim before anything is paid.
	/// </summary>
	public void ClaimCurrentlyGrindedCrystals()
	{
		if (GetGrindedOffline(BuildingResourceType.RESOURCE_CRYSTAL) <= 0)
		{
			return;
		}
		int num = 0;
		long systemTimestamp = Utils.getSystemTimestamp();
		foreach (BaseSlot slot in SlotList)
		{
			if (!slot.IsGrinding)
			{
				continue;
			}
			bool flag = false;
			BuildingConfig bldCfg = new BuildingConfig();
			if (BaseBuildingConfig.Instance.BuildingsConfigurationDictionary.ContainsKey(slot.BuildingType))
			{
				bldCfg = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[slot.BuildingType];
				flag = true;
			}
			if (!flag)
			{
				continue;
			}
			if (slot.Object == null)
			{
				return;
			}
			BaseSlotActivityHandler componentInChildren = slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
			long lastBuildTimeEnd = slot.LastBuildTimeEnd;
			if (slot.GrindTimeStart >= lastBuildTimeEnd)
			{
				lastBuildTimeEnd = -1L;
			}
			int GrindCfgLevel = 0;
			componentInChildren.FindGrindCfgLevel(out GrindCfgLevel);
			if (lastBuildTimeEnd > 0 && systemTimestamp >= slot.GrindTimeEnd)
			{
				GrindCfgLevel--;
			}
			if (GrindCfgLevel < 0)
			{
				continue;
			}
			if (lastBuildTimeEnd == -1)
			{
				if (bldCfg.GrindLevelsAsArray.Length > 0 && GrindCfgLevel <= bldCfg.GrindLevelsAsArray.Length)
				{
					int num2 = 0;
					long num3 = systemTimestamp - slot.GrindTimeStart;
					if (slot.GrindPauseTotal > 0)
					{
						num3 -= slot.GrindPauseTotal;
					}
					int num4 = TimeUnitToSeconds(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnit, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnitsAmount);
					long num5 = num3 / num4;
					num2 = (int)num5;
					// Time left over after whole cycles is kept through GrindStartOverride.
					// Example: 9600 s with 3600 s cycles pays 2 cycles and leaves 2400 s, so the
					// next start is now minus 2400.
					long num6 = num3 - num4 * num2;
					if (num6 > 1)
					{
						slot.GrindStartOverride = systemTimestamp - num6;
					}
					num += Mathf.FloorToInt(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].AmountPerTime * (float)num2);
				}
				else
				{
					Debug.LogError("Wrong Configuration of GrindLevels...");
				}
			}
			else
			{
				int num7 = 0;
				if (bldCfg.GrindLevelsAsArray.Length > 0 && GrindCfgLevel <= bldCfg.GrindLevelsAsArray.Length)
				{
					long num8 = lastBuildTimeEnd - slot.GrindTimeStart;
					num7 = (int)((float)GrindAmountPerSecond(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnit, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnitsAmount, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].AmountPerTime) * (float)num8);
				}
				else
				{
					Debug.LogError("Wrong Configuration of BuildTimes...");
				}
				int num9 = 0;
				GrindCfgLevel = 0;
				componentInChildren.FindGrindCfgLevel(out GrindCfgLevel);
				if (bldCfg.GrindLevelsAsArray.Length > 0 && GrindCfgLevel <= bldCfg.GrindLevelsAsArray.Length)
				{
					long num10 = systemTimestamp - lastBuildTimeEnd;
					num9 = (int)((float)GrindAmountPerSecond(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnit, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnitsAmount, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].AmountPerTime) * (float)num10);
					slot.IsGrinding = false;
					int num11 = TimeUnitToSeconds(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnit, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnitsAmount);
					// Turns the amount paid after the upgrade back into time. Example: 3 per 3600
					// s with 2 paid gives 3600 × 2 / 3 = 2400 s. The next cycle then starts 2400 s
					// after the upgrade end and ends one cycle later.
					long num12 = lastBuildTimeEnd + (long)(num11 * num9 / bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].AmountPerTime);
					slot.GrindStartOverride = num12;
					slot.GrindEndOverride = num12 + TimeUnitToSeconds(bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnit, bldCfg.GrindLevelsAsArray[GrindCfgLevel - 1].TimeUnitsAmount);
					lastBuildTimeEnd = -1L;
					slot.LastBuildTimeEnd = -1L;
					num += num7 + num9;
				}
				else
				{
					Debug.LogError("Wrong Configuration of BuildTimes...");
				}
			}
			// Every slot counted leaves the loop not grinding, with its start time cleared. A later
			// GetGrindedOffline therefore returns 0 for it. The overrides keep the part of a cycle
			// not yet paid, where the slot's next run starts.
			slot.IsGrinding = false;
			slot.GrindTimeStart = -1L;
		}
		// The cap applies to the total across all slots. Anything above it is not paid, because
		// the slots have already been reset.
		num = Mathf.Min(GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL), num);
		ScheduleCrystalsNotifications();
		GameData.Instance.addCrystals(num, "Base");
		AnimateNumberOfCrystalsInMenu(num);
		if (num > 0)
		{
			TrophiesManager.SetTrophyProgressToCompleted(GameData.Instance.getTrophies().ClaimCrystals);
		}
		SmallNotificationHintHandler.NotificationHint.SetActive(false);
		SaveBaseData();
	}

	/// <summary>
	/// Removes the topbar callback that Start added.
	/// </summary>
	public void OnDisable()
	{
		if (ControllerMode == BaseControllerMode.MODE_GAME && ResourceTransportObject != null)
		{
			BaseBuildingFlyToTopbarHandler component = ResourceTransportObject.gameObject.GetComponent<BaseBuildingFlyToTopbarHandler>();
			if (component != null)
			{
				component.OnTrasportCompleteAction -= CrystalsReachTopBar;
			}
		}
	}

	/// <summary>
	/// Uses the grind rate of the last built BUILDING_STANDARD_B slot found. Example: capacity 500, 200
	/// already produced, 3 per hour gives 300 / (3 / 3600) = 360000 s.
	/// </summary>
	public int SecondsLeftToFullResourceCapacity()
	{
		int result = -1;
		int maximumStorageCapacity = GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL);
		float num = 0f;
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.BuildingType == BaseBuildingType.BUILDING_STANDARD_B)
			{
				BuildingConfig buildingConfig = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[slot.BuildingType];
				if (buildingConfig.MaximumBuildLevel == buildingConfig.BuildLevels.Count && buildingConfig.Type == slot.BuildingType && slot.Level >= 1)
				{
					num = GrindAmountPerSecond(buildingConfig.GrindLevelsAsArray[slot.Level - 1].TimeUnit, buildingConfig.GrindLevelsAsArray[slot.Level - 1].TimeUnitsAmount, buildingConfig.GrindLevelsAsArray[slot.Level - 1].AmountPerTime);
				}
			}
		}
		result = (int)((float)(maximumStorageCapacity - GetGrindedOffline(BuildingResourceType.RESOURCE_CRYSTAL)) / num);
		return result;
	}

	/// <summary>
	/// Schedules a local notification for when crystal storage fills. It needs positive time left,
	/// a notification manager and a seen tutorial.
	/// </summary>
	private void ScheduleCrystalsNotifications()
	{
		int secondsRemaining = SecondsLeftToFullResourceCapacity();
		DateTime dateTimeFromTimestamp = Utils.getDateTimeFromTimestamp(Utils.getSystemTimestamp());
		if (PushNotificationsManager.Instance != null && secondsRemaining > 0 && GetTutorialSeen())
		{
			GameData.Instance.savePlayerData();
			PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_BASE_CLAIMCRYSTALS, TimeSpan.FromSeconds(secondsRemaining), "Space Pioneer", Localizer.text("MESSAGE_26"));
		}
	}

	/// <summary>
	/// Waits one second and then checks. The check stops this coroutine, so the loop body runs only
	/// once.
	/// </summary>
	private IEnumerator CheckIfBuildingUpgradeOfferIfAvailable()
	{
		while (true)
		{
			yield return CoroutineUtils.General.WaitFor1000Ms;
			ShowBuildingUpgradeOfferIfAvailable();
		}
	}

	/// <summary>
	/// On the first check after entering, this applies only with the tutorial seen and the offer
	/// neither seen nor bought. A completed level-2 BUILDING_STANDARD_C marks the offer as seen and
	/// shows it after 3 s. Otherwise a pending request opens the crafting popup after 2 s.
	/// </summary>
	private void ShowBuildingUpgradeOfferIfAvailable()
	{
		if (TutorialSeen && !EnteredTheBase && !GameData.Instance.SawBaseBuildingUpgradeOffer1 && !GameData.Instance.GetVerifiedPurchasesIds().Contains("ext_off_5"))
		{
			bool flag = false;
			foreach (BaseSlot slot in SlotList)
			{
				if (slot.BuildingType == BaseBuildingType.BUILDING_STANDARD_C && slot.Level == 2 && slot.State == BaseSlotState.STATE_COMPLETE)
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				GameData.Instance.SawBaseBuildingUpgradeOffer1 = true;
				StartCoroutine(ShowBuildingUpgradeOfferDelayed(3f));
				GameData.Instance.savePlayerData();
			}
			else if (GameData.Instance.ShowCraftingMenuOnBaseEnter)
			{
				Invoke("OpenBaseBuildingCrateCraftingPopup", 2f);
			}
		}
		if (BuildingUpgradeOfferCoroutine != null)
		{
			StopCoroutine(BuildingUpgradeOfferCoroutine);
		}
		EnteredTheBase = true;
	}

	private IEnumerator ShowBuildingUpgradeOfferDelayed(float DelayTime)
	{
		yield return new WaitForSeconds(DelayTime);
		if (OfferPopup != null)
		{
			OfferPopup.SetDisplayedOffer(ShopOffersManager.Instance.ShopOffersList[7]);
			OfferPopup.MainObject.SetActive(true);
		}
	}

	/// <summary>
	/// Example: level 1 gives 0, levels 6 and above give 5, and level 0 gives -1.
	/// </summary>
	public int GetBuildingPrefabIndex(int SlotLevel)
	{
		return Mathf.Min(SlotLevel - 1, 5);
	}

	public void OpenBaseBuildingCrateCraftingPopupFromButton()
	{
		if (GetTutorialSeen())
		{
			OpenBaseBuildingCrateCraftingPopup();
			SWRVE.SendEvent("base.opencraft");
		}
	}

	/// <summary>
	/// Clears the pending open request first. Without a BUILDING_STANDARD_G in AlreadyBuilt, it
	/// shows the building list with a hint. While that building is being built at level 0, it shows
	/// a hint at the crafting button instead. Otherwise it opens the popup and counts it as an open
	/// panel.
	/// </summary>
	public void OpenBaseBuildingCrateCraftingPopup()
	{
		if (GetTutorialSeen())
		{
			GameData.Instance.ShowCraftingMenuOnBaseEnter = false;
			bool flag = false;
			bool flag2 = false;
			if (!AlreadyBuilt.Contains(BaseBuildingType.BUILDING_STANDARD_G))
			{
				flag = false;
				ShowBuildingsListWithHint(BaseBuildingType.BUILDING_STANDARD_G, Localizer.text("BASE_BUILD_CRAFT_ICON_BUILDFIRST"));
			}
			else
			{
				BuildingBeingBuilt buildingBeingBuilt = GetBuildingBeingBuilt();
				if (buildingBeingBuilt.BuildingType == BaseBuildingType.BUILDING_STANDARD_G && buildingBeingBuilt.Level == 0)
				{
					CrateCraftingButtonHint.GetComponentInChildren<Text>().text = Localizer.text("BASE_BUILD_CRAFT_ICON_BUILDPROGRESS");
					flag2 = true;
					flag = false;
				}
				else
				{
					flag = true;
				}
			}
			if (!flag)
			{
				if (flag2)
				{
					CrateCraftingButtonHint.GetComponentInChildren<Typewriter>().reset();
					CrateCraftingButtonHint.SetActive(true);
				}
				return;
			}
			BaseBuildingCrateCraftingPopup.gameObject.SetActive(true);
			SetOnUiPanelIsShownAction(true);
			AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseBaseBuildingCrateCraftingPopup);
		}
	}

	public void CloseBaseBuildingCrateCraftingPopup()
	{
		BaseBuildingCrateCraftingPopup.gameObject.SetActive(false);
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		SetOnUiPanelIsShownAction(false);
	}

	/// <summary>
	/// Any other string, including lowercase letters, maps to days.
	/// </summary>
	public static TimeUnit StringAbrevToTimeUnit(string s)
	{
		if (s == "S")
		{
			return TimeUnit.TIMEUNIT_SECOND;
		}
		if (s == "M")
		{
			return TimeUnit.TIMEUNIT_MINUTE;
		}
		if (s == "H")
		{
			return TimeUnit.TIMEUNIT_HOUR;
		}
		if (s == "D")
		{
			return TimeUnit.TIMEUNIT_DAY;
		}
		return TimeUnit.TIMEUNIT_DAY;
	}

	public void SaveBaseBuildingCraftingData()
	{
		GameData.Instance.GetBaseBuilderData().CrateClaimSlotIndex = CrateClaimSlotIndex;
		GameData.Instance.GetBaseBuilderData().CrateCraftingEndTime = CrateCraftingEndTime;
		GameData.Instance.GetBaseBuilderData().CrateCraftingSlotIndex = CrateCraftingSlotIndex;
		GameData.Instance.savePlayerData();
	}

	/// <summary>
	/// All three stored values being 0 is treated as never saved and becomes -1 for each.
	/// </summary>
	public void ReadBaseBuildingCraftingData()
	{
		CrateClaimSlotIndex = GameData.Instance.GetBaseBuilderData().CrateClaimSlotIndex;
		CrateCraftingEndTime = GameData.Instance.GetBaseBuilderData().CrateCraftingEndTime;
		CrateCraftingSlotIndex = GameData.Instance.GetBaseBuilderData().CrateCraftingSlotIndex;
		if (CrateClaimSlotIndex == 0 && CrateCraftingEndTime == 0L && CrateCraftingSlotIndex == 0)
		{
			CrateClaimSlotIndex = -1;
			CrateCraftingEndTime = -1L;
			CrateCraftingSlotIndex = -1;
		}
	}

	/// <summary>
	/// Returns 0 without a built BUILDING_STANDARD_G; otherwise uses the first such slot's level.
	/// </summary>
	public float GetCraftingDecreeseTimeFactor()
	{
		float result = 0f;
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.BuildingType == BaseBuildingType.BUILDING_STANDARD_G)
			{
				BuildingConfig buildingConfig = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[slot.BuildingType];
				if (buildingConfig.Type == BaseBuildingType.BUILDING_STANDARD_G && slot.Level >= 1)
				{
					return buildingConfig.CraftLevelsAsArray[slot.Level - 1].CraftingTimeDecreseFactorAmount;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Unity's materials property returns a copy of the array, so the changed array is assigned
	/// back to each renderer.
	/// </summary>
	public void SetSkinnedMeshRendererMaterialsFloatParam(GameObject Target, string ParamName, float ParamValue)
	{
		SkinnedMeshRenderer[] componentsInChildren = Target.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Material[] materials = Target.GetComponentsInChildren<SkinnedMeshRenderer>()[i].materials;
			for (int j = 0; j < materials.Length; j++)
			{
				materials[j].SetFloat(ParamName, ParamValue);
			}
			Target.GetComponentsInChildren<SkinnedMeshRenderer>()[i].materials = materials;
		}
	}

	public void SetSkinnedMeshRendererMaterials(GameObject Target, Material MaterialToSet)
	{
		SkinnedMeshRenderer[] componentsInChildren = Target.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Material[] materials = Target.GetComponentsInChildren<SkinnedMeshRenderer>()[i].materials;
			for (int j = 0; j < materials.Length; j++)
			{
				materials[j] = MaterialToSet;
			}
			Target.GetComponentsInChildren<SkinnedMeshRenderer>()[i].materials = materials;
		}
	}

	/// <summary>
	/// Returns the id of the first empty slot, or -1.
	/// </summary>
	public int GetFreeSlotIndexToBuildOn()
	{
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.State == BaseSlotState.STATE_EMPTY)
			{
				return slot.Id;
			}
		}
		return -1;
	}

	public int GetSlotIndexWithBuildingInProgress()
	{
		foreach (BaseSlot slot in SlotList)
		{
			if (slot.State == BaseSlotState.STATE_BUILDING)
			{
				return slot.Id;
			}
		}
		return -1;
	}

	/// <summary>
	/// The end time is now plus BuildTime. Another CraftingRoutine is started to watch it.
	/// </summary>
	public void StartCrateCrafting(int SlotId, int BuildTime)
	{
		CrystalsAmountDecreesedFX();
		ResourceAmountTextUpdate();
		SetCrateCraftingEndTime(Utils.getSystemTimestamp() + BuildTime);
		SetCrateCraftingSlotIndex(SlotId);
		SaveBaseBuildingCraftingData();
		StartCoroutine(CraftingRoutine());
	}

	/// <summary>
	/// Polls once per second while a crafting slot is set. When the end time passes, the crafting
	/// slot becomes the claim slot and is saved. On the next pass the claim slot is already set, so
	/// the loop ends. ClaimCrateCrafted clears all three values.
	/// </summary>
	public IEnumerator CraftingRoutine()
	{
		while (CrateCraftingSlotIndex >= 0)
		{
			if (CrateCraftingEndTime <= Utils.getSystemTimestamp())
			{
				if (CrateClaimSlotIndex != -1)
				{
					break;
				}
				CrateClaimSlotIndex = CrateCraftingSlotIndex;
				SaveBaseBuildingCraftingData();
			}
			yield return CoroutineUtils.General.WaitFor1000Ms;
		}
	}

	public void ClaimCrateCrafted()
	{
		SetCrateClaimSlotIndex(-1);
		SetCrateCraftingEndTime(-1L);
		SetCrateCraftingSlotIndex(-1);
		SaveBaseBuildingCraftingData();
	}
}
