/*
 * Opens a panel for a building that has reached its top level. ShowMaxPanel checks the selected
 * slot and its config, then fills the BaseBuildingPanel on the same object. It also registers the
 * Android back button and pushes the window onto the GameData stack. HideMaxPanel reverses each of
 * those steps.
 */
using UnityEngine;
// Used for the BaseBuildingPanel that pops up when a player clicks on a max level building

public class BaseBuildingMaxLevelPanelHandler : MonoBehaviour
{
	public BaseController BaseController;

	BaseBuildingPanel BuildingMaxPanelScript;

	public void ShowMaxPanel()
	{

		if (BuildingMaxPanelScript == null)
		{
			BuildingMaxPanelScript = this.gameObject.GetComponent<BaseBuildingPanel>();
		}

		// The flag is cleared first, so it stays false whenever any check below fails.
		BaseController.SetMaxPanelIsActive(false);

		int SlotIndex = BaseController.GetSlotIndexSelectedByPlayer(); // Get the index of the slot player has selected

		// An index of -1 means nothing is selected; using null there avoids indexing the list with
		// -1.
		BaseSlot Slot = SlotIndex > -1 ? BaseController.SlotList[SlotIndex] : null;

        if (SlotIndex > -1 && Slot.Level == Slot.MaxLevel && Slot.State == BaseSlotState.STATE_COMPLETE)
		{
			BaseSlotActivityHandler SlotActivity = Slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();

			if (Slot.BuildingType != BaseBuildingType.BUILDING_NONE)
			{
				BuildingConfig Config = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[Slot.BuildingType];

				// The config must define exactly MaximumBuildLevel levels, and the slot must be at
				// that level; for example, a maximum of 5 with 5 BuildLevels and slot level 5
				// shows the panel.
				if(Config.MaximumBuildLevel == Config.BuildLevels.Count && Config.MaximumBuildLevel == Slot.Level)
				{
					this.gameObject.SetActive(true);

					AndroidBackButtonManager.Instance.SetAndroidBackButton (BaseController.HideMaxPanel);

					BuildingMaxPanelScript.SetUpgradeBuildingInformation(Config, Slot.Level);
					BuildingMaxPanelScript.ShowBuildingIcon(true, Config.Type, Slot.Level);
					BuildingMaxPanelScript.SetBuildingType(Config.Type);
					BuildingMaxPanelScript.SetFirstBuild(false);

					BaseController.SetMaxPanelIsActive(true);
					BaseController.SetOnUiPanelIsShownAction(true);

					// The window is pushed only when the panel is actually shown, which pairs with
					// the pop in HideMaxPanel.
					GameData.Instance.pushWindowOnStack(gameObject);
				}			
			}
		}		
	}

	public void HideMaxPanel()
	{
		BaseController.SetMaxPanelIsActive(false);
		BaseController.SetOnUiPanelIsShownAction(false);
		// This needs ShowMaxPanel to have run at least once, since that is the only place
		// BuildingMaxPanelScript is fetched.
		BuildingMaxPanelScript.HideAllTextureRendered();

		AndroidBackButtonManager.Instance.SetAndroidBackButton (null);

		this.gameObject.SetActive(false);

		GameData.Instance.popLastWindowFromStack ();
	}
}
