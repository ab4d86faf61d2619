/*
 * Repairs the disabled building on the selected slot; when crystals fall short, a popup offers to
 * buy the missing crystals for gems, and a successful purchase presses repair again while the
 * repair panel is open, whereas too few gems open the gem shop.
 */
using UnityEngine;

/// <summary>
/// Repairing the selected slot's damaged building, and buying the crystals a repair lacks.
/// </summary>
public partial class BaseController
{
	/// <summary>
	/// The selected slot's building works again: its bonuses count again from this save on.
	/// </summary>
	public void RepairSelectedSlotBuilding()
	{
		// A value of -1 means no slot is selected, so there is nothing to repair.
		if (SlotIndexSelectedByPlayer <= -1)
		{
			return;
		}
		SlotList[SlotIndexSelectedByPlayer].IsDisabled = false;
		SaveBaseData();
		if (RepairBuildingPanel != null)
		{
			RepairBuildingPanel.GetComponent<BaseBuildingRepairPanel>().HideRepairSlotBuildingPanel();
		}
		PerformFakeTapOnSelectedSlotToUnselectIt();
		SetActiveSlotHaveChanged();
	}

	public void ShowNotEnoughResourcesForRepairPopup(int CrystalsAmount, BaseBuildingType BuildingType)
	{
		// Buttons do not close the popup by themselves, so BuyRepairResourcesForHC calls
		// ClosePopup on its own.
		BaseBuildingPopup.AutoCloseOnButtonClick = false;
		BaseBuildingPopup.ShowPopup(Localizer.text("BASE_BUILD_NOT_ENOUGH_CRYSTALS"), string.Format(Localizer.text("BASE_BUILD_BUY_CRYSTALS_TO_REPAIR"), "<color=#00ffffff>" + GetBuildingNameFromBuildingType(BuildingType).ToUpper()) + "</color>", "BaseBuildingNotEnoughResourcesPopup", string.Format(Localizer.text("BASE_BUILD_BUY_FOR"), ResourceToHc(CrystalsAmount)), Localizer.text("BASE_BUILD_OTHER_TIME"), string.Empty, string.Empty, false, false, false, delegate
		{
			BuyRepairResourcesForHC(CrystalsAmount);
		}, delegate
		{
			CloseNotEnoughResourcesForUpgradePopup();
		});
		BaseBuildingPopup.ShowResourcesInTheMiddle(CrystalsAmount);
		// The back press does what the second button does; BuyRepairResourcesForHC clears it
		// again.
		AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseNotEnoughResourcesForUpgradePopup);
		SetOnUiPanelIsShownAction(true);
	}

	/// <summary>
	/// As BuyUpgradeResourcesForHC; the retry presses repair when the repair panel is open.
	/// </summary>
	private void BuyRepairResourcesForHC(int ResourcesToGet)
	{
		int num = ResourceToHc(ResourcesToGet);
		BaseBuildingPopup.ClosePopup();
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
		SetOnUiPanelIsShownAction(false);
		// For example, if ResourceToHc gives 5, a player with 5 or more gems gets the crystals and
		// loses 5 gems; with fewer, nothing is spent.
		if (GameData.Instance.getGems() >= num)
		{
			GameData.Instance.addCrystals(ResourcesToGet, "Base");
			GameData.Instance.spendGems(num);
			GameData.Instance.savePlayerData();
			SWRVE.SendUserAttributes();
			SWRVE.SendPurchase("Base_HCToResource", "HC", num, 1);
			GemsAmountDecreesedFX();
			ResourceAmountTextUpdate();
			GemsAmountTextUpdate();
			// The purchase then leads straight into the repair it was bought for.
			if (RepairPanelIsActive)
			{
				RepairBuildingPanel.GetComponent<BaseBuildingRepairPanel>().RepairPressed();
			}
		}
		else
		{
			SetGemsShopBackgroundFullBlack();
			ShowGemsShop(2);
		}
	}
}
