/*
 * Drives the panel that lets the player finish a building or upgrade early by paying gems.
 * UpdateUpgradeInProgressPanel looks up the slot being built. While time remains or base building
 * is paused, it refreshes the panel through UpgradePanelInfo; otherwise it hides the panel.
 * UpgradePanelInfo fills in the name, icon, text and price, and keeps the price in Amount. The
 * button handler spends that Amount when the player can afford it, or opens the gem shop.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BaseBuildingCompleteNowPanel : MonoBehaviour {

    public BaseController BaseController;
    public RawImage BuildingIcon;
    public Text BuildingName;
    public Text MainText;
    public Text ButtonText;
    public Text AmountText;
    public Button Button;
    /// <summary>
    /// Gem price last set by SetAmount. PerformCompleteNow charges exactly this value, so it has to
    /// be set before the button is used.
    /// </summary>
    int Amount;
    [HideInInspector]
    public bool CompleteNowJustHaveBeenUsed;

    public void SetBuildingIcon(RenderTexture RT) {
        if (BuildingIcon != null) {
            if (RT != null) {
                BuildingIcon.texture = RT;
                BuildingIcon.gameObject.SetActive(true);
            }
            else {
                BuildingIcon.gameObject.SetActive(false);
            }
        }
    }

    public void SetName(string Name) {
        BuildingName.text = Name.ToUpper();
    }

    public void SetAmount(int InAmount) {
        Amount = InAmount;
        AmountText.text = Amount.ToString();
    }

    public void SetMainText(string InText) {
        if (MainText != null) {
            MainText.text = InText;
        }
    }

    public void SetButtonText(string InText) {
        if (ButtonText != null) {
            ButtonText.text = InText;
        }
    }

    public void SetButtonState(Boolean StateToSet) {
        if (Button != null) {
            Button.interactable = StateToSet;
        }
    }

    /// <summary>
    /// Spends the gems and saves before completing the build, then reports user attributes and a
    /// purchase of Amount, and refreshes the gem display.
    /// </summary>
    public void PerformCompleteNow() {
        GameData.Instance.spendGems(Amount);
        GameData.Instance.savePlayerData();
        SWRVE.SendUserAttributes();
        SWRVE.SendPurchase("Base_SkipTimegate", "HC", Amount, 1);
        BaseController.GemsAmountDecreesedFX();
        BaseController.GemsAmountTextUpdate();

        // Clears the Android back-button handler before the panel deactivates itself.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        CompleteNowJustHaveBeenUsed = true;
        // The panel is for another slot's build, already paid here: no second charge.
        BaseController.CompleteBuildingNow(true);
        this.gameObject.SetActive(false);
    }

    public void CompleteForHcButtonPressed() {
        // An equal balance is enough: with 10 gems and an Amount of 10, the purchase goes through.
        if (GameData.Instance.getGems() >= Amount) {
            PerformCompleteNow();
        }
        else {
            BaseController.SetGemsShopBackgroundFullBlack();
            BaseController.ShowGemsShop(2);
        }
    }

    public void OnEnable() {
        CompleteNowJustHaveBeenUsed = false;
    }

    public void UpgradePanelInfo(BaseSlot Slot, int BuildTimeRemaining) {
        // While paused, the button is disabled and labelled N/A, and the name, icon and price are
        // left as they were.
        if (BaseController.PauseStart != -1) {
            SetButtonState(false);
            SetButtonText("N/A");
            SetMainText("Base Building is Paused");
        }
        else {
            SetName(BaseController.GetBuildingNameFromBuildingType(Slot.BuildingType));

            RenderTexture RT = null;
            if (BaseBuildingRenderedTextures.Instance != null) {
                // The icon is requested for Level + 1, the level the build will reach, so a
                // level-0 slot shows its level-1 icon.
                RT = BaseBuildingRenderedTextures.Instance.GetBuildingIconTexture(Slot.BuildingType, Slot.Level + 1);
            }
            SetBuildingIcon(RT);

            SetButtonState(true);
            SetButtonText(Localizer.text("BASE_BUILD_COMPLETENOW"));
            SetAmount(BaseController.GetHCAmountFromSeconds(BuildTimeRemaining));

            String Main;
            // Level 1 or higher is an upgrade and level 0 is a first build. Both fill the
            // localized template with colour tags around the building name and the remaining time.
            if (Slot.Level >= 1) {
                // Turns literal \N sequences in the localized string into real newlines.
                String UpgradeInProgRaw = Localizer.text("BASE_BUILD_UPGRADE_IN_PROGRESS").Replace("\\N", "\n");
                Main = string.Format(UpgradeInProgRaw, "<color=#11ff44>", BaseController.GetBuildingNameFromBuildingType(Slot.BuildingType), "</color>", Utils.timeInSecondsToDHMS(Slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>().GetBuildSecondsRemaining()));
            }
            else {
                String UpgradeInProgRaw = Localizer.text("BASE_BUILD_BUILDING_IN_PROGRESS").Replace("\\N", "\n");
                Main = string.Format(UpgradeInProgRaw, "<color=#11ff44>", BaseController.GetBuildingNameFromBuildingType(Slot.BuildingType), "</color>", Utils.timeInSecondsToDHMS(Slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>().GetBuildSecondsRemaining()));
            }
            SetMainText(Main.ToUpper());
        }
    }

    public void UpdateUpgradeInProgressPanel() {
        int SlotIndex = BaseController.SlotBeingBuiltIndex;
        if (BaseController.GetUpgradeInProgressPanelIsActive() && SlotIndex > -1) {
            BaseSlot Slot = BaseController.SlotList[SlotIndex];
            BaseSlotActivityHandler BuildingHandler = Slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            if (BuildingHandler != null) {
                int BuildTimeRemaining = (int)BuildingHandler.GetBuildSecondsRemaining(); // update
                // This fetches the component it is called on, so the refresh goes to this same
                // panel.
                BaseBuildingCompleteNowPanel TempCompleteNowPanel = this.gameObject.GetComponent<BaseBuildingCompleteNowPanel>();
                // A paused build keeps the panel open even at zero remaining time, so the paused
                // message stays visible.
                if ((BuildTimeRemaining > 0) || (BaseController.PauseStart != -1)) {
                    TempCompleteNowPanel.UpgradePanelInfo(Slot, BuildTimeRemaining);
                }
                else {
                    BaseController.HideUpgradeInProgressPanel();
                }
            }
        }
        else if (BaseController.GetUpgradeInProgressPanelIsActive() && (SlotIndex == -1)) {
            BaseController.HideUpgradeInProgressPanel();
        }
    }
}
