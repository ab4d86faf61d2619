using System;

/// <summary>
/// The saved state of one base slot, matched to its slot by Id when the base loads.
/// </summary>
[Serializable]
public class BaseBuilderSlotData
{
	public int Id;
	public int Tier;
	public BaseBuildingType BuildingType;
	public BaseSlotState State;
	public BaseSlotState LastState;
	public BaseSlotType Type;
	public int Level;

	public long BuildTimeStart = -1;
	public long BuildTimeEnd = -1;
	public long LastBuildTimeEnd = -1;

	public long GrindTimeStart = -1;
	public bool IsGrinding;
	public long GrindTimeEnd = -1;
	public long GrindPauseTotal;
	public long GrindStartOverride = -1;
	public long GrindEndOverride = -1;

	public bool IsDisabled;

	/// <summary>
	/// Copies the slot's saved state; BaseSlot.OverwriteSlotData reads it back.
	/// </summary>
	public void FillInWithSlotData(BaseSlot Slot)
	{
		Id = Slot.Id;
		Tier = Slot.Tier;
		BuildingType = Slot.BuildingType;
		State = Slot.State;
		LastState = Slot.LastState;
		Type = Slot.Type;
		Level = Slot.Level;
		BuildTimeStart = Slot.BuildTimeStart;
		BuildTimeEnd = Slot.BuildTimeEnd;
		LastBuildTimeEnd = Slot.LastBuildTimeEnd;
		GrindTimeStart = Slot.GrindTimeStart;
		IsGrinding = Slot.IsGrinding;
		GrindTimeEnd = Slot.GrindTimeEnd;
		GrindPauseTotal = Slot.GrindPauseTotal;
		GrindStartOverride = Slot.GrindStartOverride;
		GrindEndOverride = Slot.GrindEndOverride;
		IsDisabled = Slot.IsDisabled;
	}
}
