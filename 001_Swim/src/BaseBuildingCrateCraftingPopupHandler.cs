/*
 * Fills the crate crafting popup's slots from remote configuration each time the popup is enabled,
 * and routes the Android back button to closing it. Each configured string goes to one slot's
 * Setup, capped at three slots. Slot handlers call SlotsStatusShouldBeUpdated so that every slot
 * refreshes its craft button together.
 */
using UnityEngine;

public class BaseBuildingCrateCraftingPopupHandler : MonoBehaviour {

    public BaseBuildingCrateSlotHandler[] CrateSlots;
    public BaseController BaseControllerRef;
    private int NumberOfCrateSlots = 3;
    
    private void GetSwrveConfiguration() {
        string[] ConfigStringArray = SWRVE.GetResourceAttributeArray<string>("BaseBuilding", "CratePanelSlots", new string[0]);
        bool[] IsDoubleChestEnabledArray = SWRVE.GetResourceAttributeArray<bool>("BaseBuilding", "CraftingDoubleChestsEnabled", new bool[] { false });
        if (ConfigStringArray.Length > 0) {
            for (int i = 0; i < Mathf.Min(ConfigStringArray.Length, NumberOfCrateSlots); i++) {
                bool DoubleChestEnabled = false;
                // The per-slot double-chest flags are used only when the array holds exactly three
                // entries; the one-element default, or any other length, leaves every slot at
                // false.
                if (IsDoubleChestEnabledArray.Length == NumberOfCrateSlots) {
                    DoubleChestEnabled = IsDoubleChestEnabledArray[i];
                }
                CrateSlots[i].Setup(ConfigStringArray[i], DoubleChestEnabled);
            }
        }
    }

    public void SlotsStatusShouldBeUpdated() {
        foreach (BaseBuildingCrateSlotHandler CrateSlot in CrateSlots) {
            CrateSlot.StatusUpdate();
        }
    }

    public void Close() {
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        BaseControllerRef.CloseBaseBuildingCrateCraftingPopup();
    }

    private void OnEnable() {
        GetSwrveConfiguration();
        AndroidBackButtonManager.Instance.SetAndroidBackButton(Close);
    }
}
