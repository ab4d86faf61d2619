using System;
using System.Collections.Generic;

/// <summary>
/// The saved space base, kept in the player's record: its slots, the pending pause, the crate
/// being crafted and the tutorial flag. -1 marks an unset time or slot.
/// </summary>
[Serializable]
public class BaseBuilderData
{
	public List<BaseBuilderSlotData> Slots = new List<BaseBuilderSlotData>();

	public long PauseStart = -1;
	public long PauseEnd = -1;
	public long LastClaimedResultTime;
	public long DroneActiveStart = -1;
	public long DroneActiveEnd = -1;
	public bool TutorialSeen;

	// All three at 0 mean no crafting record (BaseController.ReadBaseBuildingCraftingData).
	public int CrateClaimSlotIndex;
	public long CrateCraftingEndTime;
	public int CrateCraftingSlotIndex;

	// The slot whose building was completed away from the base, for the menu's hint.
	public int BuildingCompletedSlotIdForNotification = -1;

	// When the gem shop's free gems were last claimed, and last claimed for a rewarded video.
	public long FreeCurrencyClaimTimestamp;
	public long RewardedVideoWatchTimestamp;
}
