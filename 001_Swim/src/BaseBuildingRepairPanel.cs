/*
 * Drives the repair panel for a damaged base building. ShowRepairSlotBuildingPanel reads the
 * player's selected slot from BaseController. It fills the icon, texts and crystal price from the
 * matching enabled building config, and it registers the Android back button to close the panel.
 * RepairPressed compares the player's crystals with the stored price, then either performs the
 * repair or asks BaseController for the not-enough-resources popup. PerformRepair spends
 * resources, saves player data, has BaseController repair the selected slot and reports the
 * purchase to analytics. The panel's open state lives in BaseController, so showing and hiding
 * both check and update it there.
 */
using UnityEngine.UI;
using UnityEngine;
using System;

public class BaseBuildingRepairPanel : MonoBehaviour
{
    public GameObject MainPanel;

    public RawImage BuildingIcon;
    public Text BuildingName;
    public Text BuildingDescription;
    public Text UpgradeDescription;

    public Image Resource1Image;
    public Text Resource1Amount;

    public Button BuildUpgradeButton;

    public BaseController BaseController;

    /// <summary>
    /// Set from the matched config when the panel is shown, and passed to the not-enough-resources
    /// popup.
    /// </summary>
    BaseBuildingType AssignedBuildingType;

    /// <summary>
    /// Both start at -1. Only CrystalsAmount is assigned, through SetCrystalsAmount, so CoinsAmount
    /// stays -1 and SpendCoinsAndCrystals skips the coin branch.
    /// </summary>
    int CrystalsAmount = -1;
    int CoinsAmount = -1;

    void Start()
    {
        BuildUpgradeButton.GetComponentInChildren<Text>().text = Localizer.text("BASE_BUILD_REPAIR");
    }

    public void SetBuildingIcon(RenderTexture RT)
    {
        if (BuildingIcon != null)
        {
            if (RT != null)
            {
                BuildingIcon.texture = RT;
                BuildingIcon.gameObject.SetActive(true);
            }
            else
            {
                BuildingIcon.gameObject.SetActive(false);
            }
        }
    }

    public void SetName(string Name)
    {
        BuildingName.text = Name.ToUpper();
    }
    public void SetDescription(string Desc)
    {
        BuildingDescription.text = Desc.ToUpper();
    }

    public void SetUpgradeDescription(string Desc)
    {
        UpgradeDescription.text = Desc.ToUpper();
    }

    /// <summary>
    /// Stores the price even when it is zero or negative, but then hides the crystal icon and
    /// count. For example, 0 hides them and 25 shows "25".
    /// </summary>
    public void SetCrystalsAmount(int Amount)
    {
        CrystalsAmount = Amount;
        if (Resource1Image != null && Resource1Amount != null)
        {
            if (CrystalsAmount > 0)
            {
                Resource1Image.gameObject.SetActive(true);
                Resource1Amount.gameObject.SetActive(true);
                Resource1Amount.text = CrystalsAmount.ToString();
            }
            else
            {
                Resource1Image.gameObject.SetActive(false);
                Resource1Amount.gameObject.SetActive(false);
            }
        }
    }

    public void SetBuildingType(BaseBuildingType BuildingType)
    {
        AssignedBuildingType = BuildingType;
    }

    /// <summary>
    /// Amounts of zero or less are skipped, so the -1 default spends nothing. Player data is saved
    /// either way.
    /// </summary>
    void SpendCoinsAndCrystals(int Coins = 0, int Crystals = 0)
    {
        if (Coins > 0)
        {
            GameData.Instance.spendCoins(Coins);
            BaseController.CoinAmountTextUpdate();
        }
        if (Crystals > 0)
        {
            GameData.Instance.spendCrystals(Crystals);
            BaseController.CrystalsAmountDecreesedFX();
            BaseController.ResourceAmountTextUpdate();
        }
        GameData.Instance.savePlayerData();
    }

    public void PerformRepair()
    {
        SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);
        BaseController.RepairSelectedSlotBuilding();
        // Reports the crystal price as the cost of one repair purchase, then sends user
        // attributes.
        SWRVE.SendPurchase("Base_RepairBuilding", "Crystals", CrystalsAmount, 1);
        SWRVE.SendUserAttributes(false);
    }

    public void RepairPressed()
    {
        // Uses >=, so a player holding exactly the price, such as 25 crystals for a price of 25,
        // can repair.
        if (GameData.Instance.getCrystals() >= CrystalsAmount)
        {
            PerformRepair();
        }
        else
        {
            BaseController.ShowNotEnoughResourcesForRepairPopup(CrystalsAmount, AssignedBuildingType);
        }
    }

    public BaseBuildingType GetAssignedBuildingType()
    {
        return AssignedBuildingType;
    }

    public void ShowRepairSlotBuildingPanel()
    {
        int SelectedSlot = BaseController.GetSlotIndexSelectedByPlayer();

        // -1 means no slot is selected. The active-panel check stops an open panel from being
        // filled a second time.
        if ((SelectedSlot != -1) && (!BaseController.GetRepairPanelIsActive()))
        {
            BaseSlot Slot = BaseController.SlotList[SelectedSlot];

            BaseSlotActivityHandler BaseSlotAH = Slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
            BaseSlotAH.SetIsSelected(true);

            int RepairPrice = BaseSlotAH.RepairBuildingPrice();

            // Each enabled config with the slot's building type fills the panel, so if several
            // match, the last one's values remain. If none match, the panel stays hidden, but the
            // back button is still registered below.
            foreach (BuildingConfig BLDC in BaseBuildingConfig.Instance.BuildingsConfiguration)
            {
                if ((BLDC.Enabled == true) && (BLDC.Type == Slot.BuildingType))
                {
                    this.gameObject.SetActive(true);
                    BaseController.SetRepairPanelIsActive(true);
                    BaseController.SetOnUiPanelIsShownAction(true);

                    RenderTexture BTIcon = null;

                    // Without the texture provider the icon stays null, and SetBuildingIcon then
                    // hides it.
                    if ((BaseBuildingRenderedTextures.Instance != null))
                    {
                        BTIcon = BaseBuildingRenderedTextures.Instance.GetBuildingIconTexture(BLDC.Type, Slot.Level);
                    }

                    SetBuildingIcon(BTIcon);
                    SetName(Localizer.text(BLDC.Name) + " " + string.Format(Localizer.text("BASE_BUILD_LEVEL"), Slot.Level));
                    SetDescription(Localizer.text(BLDC.Description));
                    SetUpgradeDescription("<color=#ff0000>" + Localizer.text("BASE_BUILD_BLDG_DAMAGED") + "</color>");
                    SetCrystalsAmount(RepairPrice);
                    SetBuildingType(BLDC.Type);
                }
            }

            AndroidBackButtonManager.Instance.SetAndroidBackButton(HideRepairSlotBuildingPanel);
        }
    }

    public void HideRepairSlotBuildingPanel()
    {
        // This guard makes repeated hides do nothing, for example a back press after the panel has
        // already closed.
        if (BaseController.GetRepairPanelIsActive())
        {
            BaseController.SetRepairPanelIsActive(false);
            BaseController.SetOnUiPanelIsShownAction(false);
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

            this.gameObject.SetActive(false);
        }
    }
}
