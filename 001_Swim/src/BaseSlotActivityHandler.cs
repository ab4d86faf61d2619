using UnityEngine;

/// <summary>
/// The behaviour of one base slot, on the slot's prefab: building and upgrading on a timer,
/// grinding (production) cycles and their payout, the price, time and grind-level lookups, the
/// building model, selection and taps. The slot's state lives in its BaseSlot of
/// BaseController.SlotList (matched by Id); every change of it is saved with the base. Times are
/// whole seconds (Utils.getSystemTimestamp).
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(MeshRenderer))]
public class BaseSlotActivityHandler : MonoBehaviour
{
	[HideInInspector]
	public int Id = -1;

	[Tooltip("Shown while the slot is selected")]
	public GameObject SelectionMarker;

	private BaseController BaseController;
	private GameObject BuildingObject;
	private BaseBuildingType BuildingObjectType = BaseBuildingType.BUILDING_NONE;
	private int BuildingObjectLevel = -1;
	private bool IsSelected;
	private UnityEngine.UI.Text DebugText;

	public bool IsActivated { get; private set; }

	/// <summary>
	/// Called by the controller once the slot is placed and its saved state loaded.
	/// </summary>
	public void Activate()
	{
		BaseController = GetComponentInParent<BaseController>();
		IsActivated = true;
		Refresh();
	}

	private BaseSlot GetSlot()
	{
		if (BaseController == null)
		{
			return null;
		}
		foreach (BaseSlot Slot in BaseController.SlotList)
		{
			if (Slot.Id == Id)
			{
				return Slot;
			}
		}
		return null;
	}

	private bool GetConfig(BaseBuildingType BuildingType, out BuildingConfig Config)
	{
		Config = default(BuildingConfig);
		return BuildingType != BaseBuildingType.BUILDING_NONE && BaseBuildingConfig.Instance.BuildingsConfigurationDictionary.TryGetValue(BuildingType, out Config);
	}

	#region Lookups

	/// <summary>
	/// The 1-based price entry for building the level after Level (Level 0: the first build), of
	/// the slot's building; for an empty slot any building's first level. -1 when the building has
	/// no price for that level.
	/// </summary>
	public void FindBuildPriceCfgLevel(out int BuildPriceCfgLevel, int Level)
	{
		BuildPriceCfgLevel = -1;
		BaseSlot Slot = GetSlot();
		BuildingConfig Config;
		if (Slot == null || !GetConfig(Slot.BuildingType, out Config))
		{
			BuildPriceCfgLevel = Level + 1;
			return;
		}
		for (int i = 0; i < Config.BuildPricesAsArray.Length; i++)
		{
			if (Config.BuildPricesAsArray[i] != null && Config.BuildPricesAsArray[i].Level == Level + 1)
			{
				BuildPriceCfgLevel = i + 1;
				return;
			}
		}
	}

	/// <summary>
	/// As FindBuildPriceCfgLevel, for the build time.
	/// </summary>
	public void FindBuildTimeCfgLevel(out int BuildTimeCfgLevel, int Level)
	{
		BuildTimeCfgLevel = -1;
		BaseSlot Slot = GetSlot();
		BuildingConfig Config;
		if (Slot == null || !GetConfig(Slot.BuildingType, out Config))
		{
			BuildTimeCfgLevel = Level + 1;
			return;
		}
		for (int i = 0; i < Config.BuildTimesAsArray.Length; i++)
		{
			if (Config.BuildTimesAsArray[i] != null && Config.BuildTimesAsArray[i].Level == Level + 1)
			{
				BuildTimeCfgLevel = i + 1;
				return;
			}
		}
	}

	/// <summary>
	/// The 1-based grind entry of the slot's building at its current level; -1 when it grinds
	/// nothing at that level.
	/// </summary>
	public void FindGrindCfgLevel(out int GrindCfgLevel)
	{
		GrindCfgLevel = -1;
		BaseSlot Slot = GetSlot();
		BuildingConfig Config;
		if (Slot == null || !GetConfig(Slot.BuildingType, out Config))
		{
			return;
		}
		for (int i = 0; i < Config.GrindLevelsAsArray.Length; i++)
		{
			if (Config.GrindLevelsAsArray[i].Level == Slot.Level)
			{
				GrindCfgLevel = i + 1;
				return;
			}
		}
	}

	/// <summary>
	/// Seconds left of the running build; the clock stands still during a pause of the base.
	/// </summary>
	public long GetBuildSecondsRemaining()
	{
		BaseSlot Slot = GetSlot();
		if (Slot == null || Slot.State != BaseSlotState.STATE_BUILDING)
		{
			return 0;
		}
		long Now = Utils.getSystemTimestamp();
		if (BaseController.PauseStart != -1 && BaseController.PauseStart < Now)
		{
			Now = BaseController.PauseStart;
		}
		return System.Math.Max(0, Slot.BuildTimeEnd - Now);
	}

	/// <summary>
	/// Repairing costs what building the current level cost, in crystals.
	/// </summary>
	public int RepairBuildingPrice()
	{
		BaseSlot Slot = GetSlot();
		BuildingConfig Config;
		if (Slot == null || Slot.Level < 1 || !GetConfig(Slot.BuildingType, out Config) || Slot.Level > Config.BuildPricesAsArray.Length)
		{
			return 0;
		}
		return Config.BuildPricesAsArray[Slot.Level - 1].CrystalAmount;
	}

	private int BuildSeconds(BuildingConfig Config, int Level)
	{
		if (!BaseController.GetTimeGatesEnabled())
		{
			return 0;
		}
		int TimeCfgLevel = -1;
		for (int i = 0; i < Config.BuildTimesAsArray.Length; i++)
		{
			if (Config.BuildTimesAsArray[i] != null && Config.BuildTimesAsArray[i].Level == Level + 1)
			{
				TimeCfgLevel = i + 1;
			}
		}
		// As the upgrade panel: a level without a build time takes one hour.
		if (TimeCfgLevel == -1)
		{
			return 3600;
		}
		BuildingTimeConfig Time = Config.BuildTimesAsArray[TimeCfgLevel - 1];
		return BaseController.TimeUnitToSeconds(Time.TimeUnit, Time.TimeUnitsAmount);
	}

	#endregion

	#region Building

	/// <summary>
	/// Starts building BuildingType on this empty slot, or, with BUILDING_NONE, upgrading the
	/// slot's building to its next level. The price is paid by the caller. False when the slot
	/// cannot take it.
	/// </summary>
	public bool StartBuilding(BaseBuildingType BuildingType)
	{
		BaseSlot Slot = GetSlot();
		if (Slot == null || Slot.State == BaseSlotState.STATE_BUILDING)
		{
			return false;
		}
		BuildingConfig Config;
		if (BuildingType != BaseBuildingType.BUILDING_NONE)
		{
			if (Slot.Level != 0 || Slot.State != BaseSlotState.STATE_EMPTY || !GetConfig(BuildingType, out Config) || Config.SlotType != Slot.Type)
			{
				return false;
			}
			Slot.BuildingType = BuildingType;
		}
		else if (Slot.Level < 1 || !GetConfig(Slot.BuildingType, out Config) || Slot.Level >= Config.MaximumBuildLevel)
		{
			return false;
		}
		long Now = Utils.getSystemTimestamp();
		Slot.LastState = Slot.State;
		Slot.State = BaseSlotState.STATE_BUILDING;
		Slot.LastLevel = Slot.Level;
		Slot.BuildTimeStart = Now;
		Slot.BuildTimeEnd = Now + BuildSeconds(Config, Slot.Level);
		BaseController.SaveBaseData();
		Refresh();
		return true;
	}

	/// <summary>
	/// Stops the running build: a first build leaves the slot empty again, an upgrade keeps the
	/// building at its level. What was paid is not given back.
	/// </summary>
	public void CancelBuilding()
	{
		BaseSlot Slot = GetSlot();
		if (Slot == null || Slot.State != BaseSlotState.STATE_BUILDING)
		{
			return;
		}
		Slot.LastState = Slot.State;
		if (Slot.Level == 0)
		{
			BaseController.RemoveFromAlreadyBuilt(Slot.BuildingType);
			Slot.BuildingType = BaseBuildingType.BUILDING_NONE;
			Slot.State = BaseSlotState.STATE_EMPTY;
		}
		else
		{
			Slot.State = BaseSlotState.STATE_COMPLETE;
		}
		Slot.BuildTimeStart = -1;
		Slot.BuildTimeEnd = -1;
		BaseController.SlotBeingBuiltIndex = -1;
		BaseController.SaveBaseData();
		Refresh();
	}

	/// <summary>
	/// Ends the running build: the building reaches its next level and a producing building starts
	/// (or goes on) grinding. Forced: ended early (for gems or by the tutorial), so the build ends
	/// now rather than at its end time.
	/// </summary>
	public void CompleteBuilding(bool Forced)
	{
		BaseSlot Slot = GetSlot();
		BuildingConfig Config;
		if (Slot == null || Slot.State != BaseSlotState.STATE_BUILDING || !GetConfig(Slot.BuildingType, out Config))
		{
			return;
		}
		long Now = Utils.getSystemTimestamp();
		long BuildEnd = Forced ? Now : Slot.BuildTimeEnd;
		Slot.LastState = Slot.State;
		Slot.State = BaseSlotState.STATE_COMPLETE;
		Slot.LastLevel = Slot.Level;
		Slot.Level++;
		Slot.MaxLevel = Config.MaximumBuildLevel;
		Slot.BuildTimeStart = -1;
		Slot.BuildTimeEnd = -1;
		if (Slot.IsGrinding)
		{
			// The run goes on; the time before the build's end is paid at the earlier level.
			Slot.LastBuildTimeEnd = BuildEnd;
		}
		else
		{
			StartGrinding(Slot, Config, BuildEnd);
		}
		BaseController.SlotBeingBuiltIndex = -1;
		if (BaseController.ControllerMode == BaseControllerMode.MODE_GAME)
		{
			BaseController.ShowBuildingCompletePopup(BaseController.GetBuildingNameFromBuildingType(Slot.BuildingType).ToUpper() + " " + string.Format(Localizer.text("BASE_BUILD_LEVEL"), Slot.Level));
		}
		else if (BaseController.ControllerMode == BaseControllerMode.MODE_MENU)
		{
			// Completed away from the base: the menu tells of it.
			GameData.Instance.GetBaseBuilderData().BuildingCompletedSlotIdForNotification = Id;
		}
		BaseController.SaveBaseData();
		Refresh();
		// The finished building is let go of, so that no panel opens over it by itself (the base
		// tutorial waits for the player's own tap to open the upgrade panel).
		if (BaseController.ControllerMode == BaseControllerMode.MODE_GAME && BaseController.GetSlotIndexSelectedByPlayer() == Id)
		{
			FakeTapOnSlotToUnselect();
		}
	}

	/// <summary>
	/// Puts BuildingType at Level on this slot at once (the tutorial's generator, a reward): on an
	/// empty slot, or on one that already holds this type. False otherwise.
	/// </summary>
	public bool CreateBuilding(BaseBuildingType BuildingType, int Level)
	{
		BaseSlot Slot = GetSlot();
		BuildingConfig Config;
		if (Slot == null || Level < 1 || !GetConfig(BuildingType, out Config) || Level > Config.MaximumBuildLevel)
		{
			return false;
		}
		if (Slot.BuildingType != BaseBuildingType.BUILDING_NONE && Slot.BuildingType != BuildingType)
		{
			return false;
		}
		if (Slot.BuildingType == BaseBuildingType.BUILDING_NONE)
		{
			BaseController.AlreadyBuilt.Add(BuildingType);
		}
		if (Slot.State == BaseSlotState.STATE_BUILDING && BaseController.SlotBeingBuiltIndex == Id)
		{
			BaseController.SlotBeingBuiltIndex = -1;
		}
		Slot.BuildingType = BuildingType;
		Slot.LastState = Slot.State;
		Slot.State = BaseSlotState.STATE_COMPLETE;
		Slot.LastLevel = Slot.Level;
		Slot.Level = Level;
		Slot.MaxLevel = Config.MaximumBuildLevel;
		Slot.BuildTimeStart = -1;
		Slot.BuildTimeEnd = -1;
		if (!Slot.IsGrinding)
		{
			StartGrinding(Slot, Config, Utils.getSystemTimestamp());
		}
		BaseController.SaveBaseData();
		Refresh();
		return true;
	}

	/// <summary>
	/// Completes the build once its time has come (not while the base is paused).
	/// </summary>
	public void BuildingUpdate()
	{
		BaseSlot Slot = GetSlot();
		if (Slot == null || Slot.State != BaseSlotState.STATE_BUILDING || BaseController.PauseStart != -1)
		{
			return;
		}
		if (Utils.getSystemTimestamp() >= Slot.BuildTimeEnd)
		{
			if (BaseController.SlotBeingBuiltIndex != Id)
			{
				BaseController.SlotBeingBuiltIndex = Id;
			}
			BaseController.CompleteBuilding(false);
		}
	}

	/// <summary>
	/// After a pause of the base ends, the running build and grind run are moved on by the pause.
	/// </summary>
	public void PostPauseUpdate()
	{
		BaseSlot Slot = GetSlot();
		if (Slot == null)
		{
			return;
		}
		long PauseLength = BaseController.PauseEnd - BaseController.PauseStart;
		if (PauseLength <= 0)
		{
			return;
		}
		if (Slot.State == BaseSlotState.STATE_BUILDING)
		{
			Slot.BuildTimeEnd += PauseLength;
		}
		if (Slot.IsGrinding)
		{
			Slot.GrindPauseTotal += PauseLength;
			Slot.GrindTimeEnd += PauseLength;
		}
	}

	/// <summary>
	/// Clears the slot's model and selection after the slot itself was cleared (console reset).
	/// </summary>
	public void Reset()
	{
		IsSelected = false;
		Refresh();
	}

	#endregion

	#region Grinding

	private bool GetGrindConfig(BaseSlot Slot, out BuildingConfig Config, out BuildingGrindConfig Grind)
	{
		Grind = default(BuildingGrindConfig);
		int GrindCfgLevel;
		FindGrindCfgLevel(out GrindCfgLevel);
		if (!GetConfig(Slot.BuildingType, out Config) || GrindCfgLevel < 1)
		{
			return false;
		}
		Grind = Config.GrindLevelsAsArray[GrindCfgLevel - 1];
		return true;
	}

	private void StartGrinding(BaseSlot Slot, BuildingConfig Config, long Start)
	{
		BuildingGrindConfig Grind;
		if (!GetGrindConfig(Slot, out Config, out Grind))
		{
			return;
		}
		Slot.IsGrinding = true;
		Slot.GrindTimeStart = Start;
		Slot.GrindTimeEnd = Start + BaseController.TimeUnitToSeconds(Grind.TimeUnit, Grind.TimeUnitsAmount);
		Slot.GrindPauseTotal = 0;
		Slot.LastBuildTimeEnd = -1;
		Slot.GrindStartOverride = -1;
		Slot.GrindEndOverride = -1;
	}

	/// <summary>
	/// What the run has produced by Now: whole cycles at one rate, or, when a build ended inside
	/// the run, the time on each side of it at the rate of its level (as BaseController.GetGrindedOffline).
	/// Remainder: the seconds of a cycle begun and not yet paid.
	/// </summary>
	private int Produced(BaseSlot Slot, BuildingConfig Config, BuildingGrindConfig Grind, long Now, out long Remainder)
	{
		int CycleSeconds = BaseController.TimeUnitToSeconds(Grind.TimeUnit, Grind.TimeUnitsAmount);
		Remainder = 0;
		if (CycleSeconds <= 0)
		{
			return 0;
		}
		if (Slot.LastBuildTimeEnd > Slot.GrindTimeStart && Slot.Level >= 2 && Slot.Level - 2 < Config.GrindLevelsAsArray.Length)
		{
			BuildingGrindConfig Before = Config.GrindLevelsAsArray[Slot.Level - 2];
			float RateBefore = BaseController.GrindAmountPerSecond(Before.TimeUnit, Before.TimeUnitsAmount, Before.AmountPerTime);
			float RateNow = BaseController.GrindAmountPerSecond(Grind.TimeUnit, Grind.TimeUnitsAmount, Grind.AmountPerTime);
			return (int)(RateBefore * (Slot.LastBuildTimeEnd - Slot.GrindTimeStart)) + (int)(RateNow * (Now - Slot.LastBuildTimeEnd));
		}
		long Elapsed = Now - Slot.GrindTimeStart - System.Math.Max(0, Slot.GrindPauseTotal);
		if (Elapsed <= 0)
		{
			return 0;
		}
		long Cycles = Elapsed / CycleSeconds;
		Remainder = Elapsed - Cycles * CycleSeconds;
		return Mathf.FloorToInt(Grind.AmountPerTime * Cycles);
	}

	/// <summary>
	/// Game mode, every frame. On the first frame what the slot produced while the player was away
	/// is queued with the controller (which pays it capped at the storage capacity); then each
	/// finished cycle is paid to the player and flies from the slot to the top bar.
	/// </summary>
	public void GrindingUpdate(bool ProcessOfflineResources)
	{
		BaseSlot Slot = GetSlot();
		BuildingConfig Config;
		BuildingGrindConfig Grind;
		if (Slot == null || !Slot.IsGrinding || BaseController.PauseStart != -1 || !GetGrindConfig(Slot, out Config, out Grind))
		{
			return;
		}
		long Now = Utils.getSystemTimestamp();
		if (!ProcessOfflineResources && Now < Slot.GrindTimeEnd)
		{
			return;
		}
		long Remainder;
		int Amount = Produced(Slot, Config, Grind, Now, out Remainder);
		if (Amount <= 0 && !ProcessOfflineResources)
		{
			return;
		}
		StartGrinding(Slot, Config, Now - Remainder);
		if (Amount > 0)
		{
			if (ProcessOfflineResources)
			{
				BaseController.AddCurrentResourceForProcessing(Config.GrindType, Amount, Id);
			}
			else
			{
				BaseController.AddAmountOfResourceToPlayer(Config.GrindType, Amount, Id);
			}
		}
		BaseController.SaveBaseData();
	}

	/// <summary>
	/// Menu mode: a slot that produces but stopped grinding (its crystals were claimed) starts a
	/// new run, so production goes on counting for the next claim. The run starts where the claim
	/// left the part of a cycle it did not pay (GrindStartOverride), else now.
	/// </summary>
	public void SimpleGrindingUpdate()
	{
		BaseSlot Slot = GetSlot();
		BuildingConfig Config;
		if (Slot == null || Slot.IsGrinding || Slot.State != BaseSlotState.STATE_COMPLETE || Slot.Level < 1 || !GetConfig(Slot.BuildingType, out Config))
		{
			return;
		}
		int GrindCfgLevel;
		FindGrindCfgLevel(out GrindCfgLevel);
		if (GrindCfgLevel < 1)
		{
			return;
		}
		StartGrinding(Slot, Config, Slot.GrindStartOverride != -1 ? Slot.GrindStartOverride : Utils.getSystemTimestamp());
		BaseController.SaveBaseData();
	}

	#endregion

	#region Selection and taps

	public void SetIsSelected(bool Selected)
	{
		IsSelected = Selected;
		if (SelectionMarker != null)
		{
			SelectionMarker.SetActive(Selected);
		}
	}

	public void ResetSetIsSelected()
	{
		SetIsSelected(false);
	}

	/// <summary>
	/// A tap on the slot: selects it (its buttons and panels follow the selection), or, when it is
	/// already selected, unselects it.
	/// </summary>
	public void AddressTapOnSlot()
	{
		if (BaseController == null || BaseController.ControllerMode != BaseControllerMode.MODE_GAME || BaseController.GetIsTutorialTapLocked())
		{
			return;
		}
		if (IsSelected && BaseController.GetSlotIndexSelectedByPlayer() == Id)
		{
			FakeTapOnSlotToUnselect();
			return;
		}
		BaseController.SetPreviousSlotIndexSelectedByPlayer(BaseController.GetSlotIndexSelectedByPlayer());
		BaseController.ResetSlotsSetIsSelected();
		SetIsSelected(true);
		BaseController.SetSlotIndexSelectedByPlayer(Id);
		BaseController.SetActiveSlotHaveChanged();
	}

	/// <summary>
	/// A tap on the slot's building model.
	/// </summary>
	public void SetSlotActiveFromBuilding()
	{
		AddressTapOnSlot();
	}

	public void FakeTapOnSlotToUnselect()
	{
		SetIsSelected(false);
		if (BaseController.GetSlotIndexSelectedByPlayer() == Id)
		{
			BaseController.SetSlotIndexSelectedByPlayer(-1);
			BaseController.SetActiveSlotHaveChanged();
		}
	}

	/// <summary>
	/// The base tutorial clears every slot's selection.
	/// </summary>
	public void DeactivateSelectedBuildingSlot()
	{
		SetIsSelected(false);
	}

	/// <summary>
	/// Whether a position (the player's) is on the slot.
	/// </summary>
	public bool ProximityCheck(Vector3 Position)
	{
		BoxCollider Collider = GetComponent<BoxCollider>();
		return Collider != null && Collider.bounds.Contains(Position);
	}

	/// <summary>
	/// Unity calls this for a tap that starts and ends on the slot's collider.
	/// </summary>
	private void OnMouseUpAsButton()
	{
		AddressTapOnSlot();
	}

	#endregion

	#region Model

	/// <summary>
	/// Shows the slot's building as it now is: the model of its type and level (from the
	/// building's prefab paths), which taps select the slot through; none on an empty slot.
	/// </summary>
	public void Refresh()
	{
		BaseSlot Slot = GetSlot();
		if (Slot == null)
		{
			return;
		}
		RefreshDebugInfo(Slot);
		int ModelLevel = Mathf.Max(Slot.Level, 1);
		if (Slot.BuildingType == BuildingObjectType && ModelLevel == BuildingObjectLevel && (BuildingObject != null) == (Slot.BuildingType != BaseBuildingType.BUILDING_NONE))
		{
			return;
		}
		if (BuildingObject != null)
		{
			Destroy(BuildingObject);
			BuildingObject = null;
		}
		BuildingObjectType = Slot.BuildingType;
		BuildingObjectLevel = ModelLevel;
		BuildingConfig Config;
		if (!GetConfig(Slot.BuildingType, out Config) || Config.BuildingPrefabsPaths == null || Config.BuildingPrefabsPaths.Length == 0)
		{
			return;
		}
		int PrefabIndex = Mathf.Min(BaseController.GetBuildingPrefabIndex(ModelLevel), Config.BuildingPrefabsPaths.Length - 1);
		Object Prefab = Resources.Load(Config.BuildingPrefabsPaths[PrefabIndex]);
		if (Prefab == null)
		{
			return;
		}
		BuildingObject = (GameObject)Instantiate(Prefab);
		BuildingObject.name = "Buildings";
		BuildingObject.transform.SetParent(transform, false);
		BuildingObject.transform.localRotation = Quaternion.Euler(Slot.BuildingRotation);
		BaseBuildingBuildingTouchControll Touch = BuildingObject.GetComponent<BaseBuildingBuildingTouchControll>();
		if (Touch == null)
		{
			Touch = BuildingObject.AddComponent<BaseBuildingBuildingTouchControll>();
		}
		Touch.SetParentSlotId(Id);
		Touch.SetSlotActivityHandler(this);
	}

	/// <summary>
	/// With the base's debug info on (console "showbasedebug true"), a label on the slot shows its
	/// id, building, level, state and timers.
	/// </summary>
	private void RefreshDebugInfo(BaseSlot Slot)
	{
		if (DebugText == null)
		{
			if (!BaseController.ShowBaseDebugInfo)
			{
				return;
			}
			GameObject Label = new GameObject("DebugInfo");
			Label.transform.SetParent(transform, false);
			DebugText = Label.AddComponent<UnityEngine.UI.Text>();
		}
		DebugText.gameObject.SetActive(BaseController.ShowBaseDebugInfo);
		DebugText.text = "Slot " + Id + " " + Slot.BuildingType + " L" + Slot.Level + " " + Slot.State + " build end " + Slot.BuildTimeEnd + (Slot.IsGrinding ? " grinding to " + Slot.GrindTimeEnd : string.Empty);
	}

	#endregion
}
