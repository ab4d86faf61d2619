/*
 * In game mode, subscribes to BaseController's typewriter update event. On each update it writes
 * the selected building's localized, uppercased name above that slot. The name gets a prefix while
 * the building is under construction and a suffix when the slot is disabled. When no slot is
 * selected, the label is cleared and detached. OnDestroy unsubscribes under the same conditions
 * used in Start.
 */
using UnityEngine;
using UnityEngine.UI;

// Handles the typewriter effect when building pops up

public class BaseBuildingNameTypewriterHandler : MonoBehaviour 
{
	public BaseController BaseController;
	public IngameTextHandler BuildingTypewriter;

    void Start()
    {
        if (BaseController != null && BuildingTypewriter != null && BaseController.ControllerMode == BaseControllerMode.MODE_GAME)
        {
            BaseController.OnBuildingTypewriterUpdateAction += TypewriterUpdate;
        }
    }

    void OnDestroy()
    {
        if (BaseController != null && BuildingTypewriter != null && BaseController.ControllerMode == BaseControllerMode.MODE_GAME)
        {
            BaseController.OnBuildingTypewriterUpdateAction -= TypewriterUpdate;
        }
    }

	//Type this string.
	void TypewriterUpdate()
	{
		int SlotId = BaseController.GetSlotIndexSelectedByPlayer ();

        // -1 means no slot is selected, which sends control to the clearing branch.
        if (SlotId != -1)
        {
            BaseSlot Slot = BaseController.SlotList[BaseController.GetSlotIndexSelectedByPlayer()];

            if (Slot.BuildingType == BaseBuildingType.BUILDING_NONE)
            {
                // An empty slot returns early and leaves the current label text unchanged.
                return;
            }

            // Outputs the building name from BaseBuildingConfig.cs and converts the name according to localization setting.

            BuildingConfig Config = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[Slot.BuildingType];

            // Only buildings whose config defines every level up to MaximumBuildLevel get a label;
            // for others, nothing changes.
            if (Config.MaximumBuildLevel == Config.BuildLevels.Count)
            {
                string BuildingName = Localizer.text(Config.Name);
                string Prefix = string.Empty;

                RectTransform BaseWidth = BuildingTypewriter.transform.GetChild(0).gameObject.GetComponent<RectTransform>();
                // Resets the width of the label's first child to zero and keeps its height.
                BaseWidth.sizeDelta = new Vector2(0, BaseWidth.sizeDelta.y);

                // Parenting the label to the slot, 4 units up, keeps it above the building as the
                // slot moves.
                BuildingTypewriter.transform.SetParent(Slot.Object.transform);
                BuildingTypewriter.transform.localPosition = Vector3.zero + Vector3.up * 4;

                int BuildingLevel = Slot.Level;

                if (Slot.State == BaseSlotState.STATE_BUILDING)
                {
                    // A building under construction counts as its next level, so a level 0 slot
                    // being built becomes 1 and is not cleared below.
                    BuildingLevel++;
                    Prefix = Localizer.text("BASE_BUILD_BUILDING") + " ";
                }

                string DisabledSuffix = BuildingName.ToUpper();

                if (Slot.IsDisabled == true)
                {
                    DisabledSuffix = DisabledSuffix + " " + Localizer.text("BASE_BUILD_DISABLED");
                }

                BuildingTypewriter.setText(Prefix + DisabledSuffix, true);

                // Level 0 with no construction means nothing is built yet, so the text just set is
                // cleared again.
                if (BuildingLevel == 0)
                {
                    TypeWriterClear();
                }
            }
		}
		else 
		{
			TypeWriterClear();
		}
	}

	void TypeWriterClear()
	{
		// Unparenting stops the label from following the previously selected slot.
		BuildingTypewriter.transform.SetParent(null);
		BuildingTypewriter.setText(string.Empty, true);
	}
}
