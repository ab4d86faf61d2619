/*
 * Holds one base-building slot's configuration and runtime state as serializable fields. The
 * config constructor sets id, tier, type and placement from a SlotConfig and the shared
 * BaseBuildingConfig. OverwriteSlotData then replaces the state and timers with saved values and,
 * for built slots, looks up the maximum level.
 */
using System;
using UnityEngine;

[Serializable]
public class BaseSlot
{
	public GameObject Object;

	public int Id;
	public int Tier;
	public BaseBuildingType BuildingType;
	/// <summary>
	/// Stays -1 unless OverwriteSlotData finds a matching enabled building config.
	/// </summary>
	public int MaxLevel = -1;
	public BaseSlotState State;
	public BaseSlotState LastState;
	public string Name;
	public BaseSlotType Type;
	public int Level;
	public int LastLevel;

	public bool IsGrinding;
	public bool IsDisabled;

	public long BuildTimeStart = -1;
	public long BuildTimeEnd = -1;
	public long GrindTimeStart = -1;
	public long LastBuildTimeEnd = -1;
	public long GrindTimeEnd = -1;
	public long GrindStartOverride = -1;
	public long GrindEndOverride = -1;
	public long GrindPauseTotal;

	public Vector3 Position;
	public Vector3 Rotation;
	public Vector3 BuildingRotation;

	public BaseSlot() { }

	public BaseSlot(int Index, SlotConfig Config, bool IsInMenu = false)
	{
		Id = Index;
		Tier = Config.Tier;
		if (Tier == 0)
		{
			Debug.LogError("BaseSlot " + Index + " Tier can't be 0 - Changed to 1");
			Tier = 1;
		}

		Name = "Slot" + Index;
		Type = Config.Type;
		Level = 0;
		// The vector (-1000, -1000, -1000) marks an unset absolute position, so the slot is placed
		// at the base center plus both offsets instead.
		if (Config.AbsolutePosition == new Vector3(-1000, -1000, -1000))
		{
			Position = BaseBuildingConfig.Instance.BaseCenter + Config.BaseCenterOffset + Config.PositionOffset;
		}
		else
		{
			Position = Config.AbsolutePosition;
		}

		// The menu offset is added after either placement branch.
		if (IsInMenu)
		{
			Position += BaseBuildingConfig.Instance.BaseInMenuSlotsPositionOffset;
		}

		Rotation = Config.Rotation;
		BuildingRotation = Config.BuildingRotation;
	}

	public void OverwriteSlotData(BaseBuilderSlotData SavedSlot)
	{
		Tier = SavedSlot.Tier;
		BuildingType = SavedSlot.BuildingType;
		State = SavedSlot.State;
		LastState = SavedSlot.LastState;
		Type = SavedSlot.Type;
		Level = SavedSlot.Level;
		BuildTimeStart = SavedSlot.BuildTimeStart;
		BuildTimeEnd = SavedSlot.BuildTimeEnd;
		LastBuildTimeEnd = SavedSlot.LastBuildTimeEnd;

		GrindTimeStart = SavedSlot.GrindTimeStart;
		IsGrinding = SavedSlot.IsGrinding;
		GrindTimeEnd = SavedSlot.GrindTimeEnd;
		GrindPauseTotal = SavedSlot.GrindPauseTotal;
		GrindStartOverride = SavedSlot.GrindStartOverride;
		GrindEndOverride = SavedSlot.GrindEndOverride;

		IsDisabled = SavedSlot.IsDisabled;
		// Only slots at level 1 or above look up MaxLevel. The first enabled config with this
		// building type wins, and if none match, MaxLevel keeps its previous value.
		if (Level >= 1)
		{
			foreach (BuildingConfig BuildingConfig in BaseBuildingConfig.Instance.BuildingsConfiguration)
			{
				if (!BuildingConfig.Enabled)
				{
					continue;
				}

				if (BuildingType == BuildingConfig.Type)
				{
					MaxLevel = BuildingConfig.MaximumBuildLevel;
					break;
				}
			}
		}
	}
}
