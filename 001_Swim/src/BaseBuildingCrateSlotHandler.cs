/*
 * Drives one crate slot of the crafting popup: it shows the chest's cost and build time, takes
 * crystals to start a timed craft, counts down, and then lets the player claim and open the chest.
 * BaseController holds the shared state: which slot is crafting, which slot is waiting to be
 * claimed, and the end timestamp. At most one slot works at a time, so every slot's craft button
 * is greyed while another slot holds either index. Setup must run before any other call, because
 * cost, build time and chest config all come from it. Gems can buy missing crystals, or skip the
 * remaining time for a price based on the seconds left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingCrateSlotHandler : MonoBehaviour {

    public BaseController BaseControllerRef;
    public int SlotId;
    public Button CraftButton;
    public CanvasGroup CraftButtonCanvasGroup;
    public GameObject CraftNowSectionRef;
    public Image CratfNowTimerImage;
    public Image CratfNowTimerSecondsHandleImage;
    public Text CraftNowSectionInstantCostTextRef;
    public GameObject ClaimButton;
    public Text NameTextRef;
    public Text BuildCostTextRef;
    public Text BuildTimeTextRef;
    public Text TimeLeftTextRef;
    public RawImage ChestRenderTargetImageRef;
    public Camera ChestCamera;
    public ChestOpeningPanelHandler ChestOpeningPanel;
    public BaseBuildingCrateCraftingPopupHandler BaseBuildingCrateCraftingPopupHandlerRef;
    public CrateCraftingCompleteNowPanel CrateCraftingCompleteNowPanelRef;
    public CrateCraftingChestDetailsPanelHandler CrateCraftingChestDetailsPanelHandlerRef;
    
    private TokenCurrencyChest ChestConfig;
    /// <summary>
    /// Polling delay between countdown refreshes in CraftingRoutine.
    /// </summary>
    private WaitForSeconds WFS = CoroutineUtils.General.WaitFor250Ms;
    private TimeUnit BuildTime;
    private int BuildTimeAmount;
    /// <summary>
    /// Build time after BaseController's crafting time factor has been applied. It is used both as
    /// the craft duration and as the full span of the timer fill.
    /// </summary>
    private int BuildTimeAmountInSeconds;
    private int BuildCost;
    /// <summary>
    /// Loop condition of CraftingRoutine; clearing it stops the coroutine at its next check.
    /// </summary>
    private bool IsCrafting = false;
    private bool ReadyToClaim = false;
    private bool DoubleChestEnabled;

    public TokenCurrencyChest GetChestConfig() {
        return ChestConfig;
    }

    /// <summary>
    /// Does nothing when this slot is already the crafting one. If another slot is crafting and the
    /// player can pay, the complete-now panel opens with this slot queued as the next craft;
    /// otherwise the not-enough-crystals popup shows.
    /// </summary>
    public void StartCrafting() {
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        if (BaseControllerRef.GetCrateCraftingSlotIndex() != SlotId) {
            if (BaseControllerRef.GetCrateCraftingSlotIndex() > -1) { //another chest is being crafted
                if (GameData.Instance.getCrystals() >= BuildCost) {
                    CrateCraftingCompleteNowPanelRef.gameObject.SetActive(true);
                    CrateCraftingCompleteNowPanelRef.SetCrateToCraftNextIndex(SlotId);
                } else {
                    ShowNotEnoughResourcesPopup();
                }
            } else { //no crafting in place
                StartCraftingRoutineWhenPossible();
            }
        }
        
    }

    /// <summary>
    /// Crystals are spent before BaseController records the craft and its duration, and the
    /// coroutine starts only after IsCrafting is set, so its loop runs.
    /// </summary>
    private void StartCraftingRoutineWhenPossible() {
        if (GameData.Instance.getCrystals() >= BuildCost) { //player has enough crystals
            GameData.Instance.spendCrystals(BuildCost);
            BaseControllerRef.StartCrateCrafting(SlotId, BuildTimeAmountInSeconds);
            IsCrafting = true;
            CraftNowSectionRef.SetActive(true);
            SendCraftEvent(ChestConfig.ChestName, BuildCost);
            StartCoroutine(CraftingRoutine());
        } else {
            ShowNotEnoughResourcesPopup();
        }
    }

    /// <summary>
    /// Reports a crafting purchase paid in crystals to SWRVE as both an event and a purchase.
    /// </summary>
    public void SendCraftEvent(string Item, int CrystalsAmount) {
        SWRVE.EventBuilder evb;
        evb = new SWRVE.EventBuilder();
        evb.AddParam("item", Item);
        evb.AddParam("currency", "Crystals");
        evb.AddParam("amount", CrystalsAmount);
        evb.AddParam("user_level", GameData.Instance.getPlayerLevel());

        SWRVE.SendEvent("base.craft", evb);
        SWRVE.SendPurchase("Craft_" + Item, "Crystals", CrystalsAmount, 1);
        SWRVE.SendUserAttributes();
    }

    /// <summary>
    /// The buy option offers BuildCost crystals at the gem price from ResourceToHc. The back button
    /// is remapped so it closes this popup instead of the crafting popup.
    /// </summary>
    private void ShowNotEnoughResourcesPopup() {
        BaseControllerRef.BaseBuildingPopup.AutoCloseOnButtonClick = false;
        BaseControllerRef.BaseBuildingPopup.ShowPopup(Localizer.text("BASE_BUILD_NOT_ENOUGH_CRYSTALS"),
            Localizer.text("BASE_BUILD_CRAFT_NOT_ENOUGH_CRYSTALS_DESC"),
            "BaseBuildingNotEnoughResourcesPopup",
            string.Format(Localizer.text("BASE_BUILD_BUY_FOR"), BaseControllerRef.ResourceToHc(BuildCost)),
            Localizer.text("BASE_BUILD_OTHER_TIME"),
            string.Empty,
            string.Empty,
            false,
            false,
            false,
            () => {
                BuyResourcesForHC(BuildCost);
            },
            () => {
                CloseNotEnoughResourcesPopup();
            },
            null);

        BaseControllerRef.BaseBuildingPopup.ShowResourcesInTheMiddle(BuildCost);
        AndroidBackButtonManager.Instance.SetAndroidBackButton(CloseNotEnoughResourcesPopup);
    }

    private void CloseNotEnoughResourcesPopup() {
        BaseControllerRef.BaseBuildingPopup.ClosePopup();
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
    }

    /// <summary>
    /// Buys exactly ResourcesToGet crystals with gems. If the player lacks the gems, the popup
    /// closes and the gems shop opens instead.
    /// </summary>
    private void BuyResourcesForHC(int ResourcesToGet) {
        int Price = BaseControllerRef.ResourceToHc(ResourcesToGet);
        int GemsAmount = GameData.Instance.getGems();
        if (GemsAmount >= Price) { //player has enough HC
            GameData.Instance.addCrystals(ResourcesToGet, "Base");
            GameData.Instance.spendGems(Price);
            GameData.Instance.savePlayerData();
            SWRVE.SendUserAttributes();
            SWRVE.SendPurchase("Base_HCToResource", "HC", Price, 1);
            BaseControllerRef.GemsAmountDecreesedFX();
            BaseControllerRef.ResourceAmountTextUpdate();
            BaseControllerRef.GemsAmountTextUpdate();
            BaseControllerRef.BaseBuildingPopup.ClosePopup();
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            // Re-enters StartCrafting now that the balance covers BuildCost, so the craft starts,
            // or the complete-now panel opens if another slot is busy.
            StartCrafting();
        } else { //player doesnt has enough resources, show notenoughresources popup
            BaseControllerRef.BaseBuildingPopup.ClosePopup();
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            BaseControllerRef.SetGemsShopBackgroundFullBlack();
            BaseControllerRef.ShowGemsShop(2);
        }
    }

    /// <summary>
    /// Runs when the timer ends. It first closes any complete-now panel or popup that belongs to
    /// the finished craft and clears the back button.
    /// </summary>
    public void SetReadyToClaim() {
        if (CrateCraftingCompleteNowPanelRef.gameObject.activeInHierarchy) {
            CrateCraftingCompleteNowPanelRef.gameObject.SetActive(false);
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        }

        if (BaseControllerRef.BaseBuildingPopup.gameObject.activeInHierarchy) {
            BaseControllerRef.BaseBuildingPopup.ClosePopup();
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        }

        // The claim index must be set before the refresh so that StatusUpdate keeps other slots
        // greyed while this chest waits to be claimed.
        BaseControllerRef.SetCrateClaimSlotIndex(SlotId);
        BaseBuildingCrateCraftingPopupHandlerRef.SlotsStatusShouldBeUpdated();
        IsCrafting = false;
        ReadyToClaim = true;
        CraftNowSectionRef.SetActive(false);
        ClaimButton.SetActive(true);
    }

    /// <summary>
    /// Expects "chest:cost:amount_unit". A missing part or a non-numeric cost or amount throws.
    /// Example: if TimeUnitToSeconds returns 7200 and the factor is 0.5, BuildTimeAmountInSeconds
    /// is 3600.
    /// </summary>
    public void Setup(string SwrveSlotInformation, bool DoubleChestEnabledSwrveValue = false) {
        string[] ConfigValues = SwrveSlotInformation.Split(':');
        ChestRenderTargetImageRef.texture = ChestCamera.targetTexture;
        ChestConfig = ChestsConfig.Instance.GetChest(ConfigValues[0]);
        NameTextRef.text = Localizer.text(ChestConfig.ChestName);
        BuildCost = int.Parse(ConfigValues[1]);
        BuildCostTextRef.text = BuildCost.ToString();
        string[] BuildTimeValue = ConfigValues[2].Split('_');
        BuildTime = BaseController.StringAbrevToTimeUnit(BuildTimeValue[1]);
        BuildTimeAmount = int.Parse(BuildTimeValue[0]);
        // The cast truncates, so fractional seconds from the factor are dropped.
        BuildTimeAmountInSeconds = (int)(BaseControllerRef.TimeUnitToSeconds(BuildTime, BuildTimeAmount) * BaseControllerRef.GetCraftingDecreeseTimeFactor());
        BuildTimeTextRef.text = Utils.timeInSecondsToDHMS(BuildTimeAmountInSeconds);
        DoubleChestEnabled = DoubleChestEnabledSwrveValue;
        StatusUpdate();
    }

    /// <summary>
    /// Resumes a craft that continued while the popup was closed. If the stored end time has
    /// already passed, the slot goes straight to the claim state.
    /// </summary>
    private void OnEnable() {
        if (BaseControllerRef.GetCrateCraftingSlotIndex() == SlotId) {
            IsCrafting = true;
            CraftNowSectionRef.SetActive(true);
            if(BaseControllerRef.GetCrateCraftingEndTime() - Utils.getSystemTimestamp() > 0) {
                StartCoroutine(CraftingRoutine());
            } else {
                SetReadyToClaim();
            }
        }
    }

    /// <summary>
    /// Polls the wall clock rather than counting frames, so time spent disabled or backgrounded is
    /// still counted.
    /// </summary>
    private IEnumerator CraftingRoutine() {
        while (IsCrafting) {
            if (Utils.getSystemTimestamp() >= BaseControllerRef.GetCrateCraftingEndTime()) { 
                SetReadyToClaim();
                yield break;
            }
            TimeLeftTimerAndCraftNowButtonUpdate();
            yield return WFS;
        }
    }

    private void TimeLeftTimerAndCraftNowButtonUpdate() {
        long TotalCraftAmountSeconds = BuildTimeAmountInSeconds;
        long TimeLeftSeconds = BaseControllerRef.GetCrateCraftingEndTime() - Utils.getSystemTimestamp();
        // Fraction elapsed. Example: 3600 total and 900 left gives 1 - 0.25 = 0.75.
        CratfNowTimerImage.fillAmount = 1 - ((float)TimeLeftSeconds / (float)TotalCraftAmountSeconds);
        // Six degrees per second turns the handle once a minute. Example: 15 seconds left gives
        // -90 degrees about Vector3.back.
        CratfNowTimerSecondsHandleImage.transform.localRotation = Quaternion.AngleAxis(Utils.secondsPartofHMS(TimeLeftSeconds) * -6, Vector3.back);
        TimeLeftTextRef.text = Utils.timeInSecondsToDHMS(TimeLeftSeconds);
        CraftNowSectionInstantCostTextRef.text = BaseControllerRef.GetCraftingHCAmountFromSeconds((int)TimeLeftSeconds).ToString();
    }

    /// <summary>
    /// Only the crafting slot with time still left can skip. The price is recomputed from the
    /// seconds remaining at the moment of the click, not taken from the displayed text.
    /// </summary>
    public void CraftNowClicked() {
        if (BaseControllerRef.GetCrateCraftingSlotIndex() == SlotId) {
            if (BaseControllerRef.GetCrateCraftingEndTime() - Utils.getSystemTimestamp() > 0) {
                int HCAMount = BaseControllerRef.GetCraftingHCAmountFromSeconds((int)(BaseControllerRef.GetCrateCraftingEndTime() - Utils.getSystemTimestamp()));
                if (GameData.Instance.getGems() >= HCAMount) {
                    GameData.Instance.spendGems(HCAMount);
                    BaseControllerRef.GemsAmountDecreesedFX();
                    BaseControllerRef.GemsAmountTextUpdate();
                    // Claiming happens before the analytics so that the chest opens even though
                    // the event is built afterwards.
                    ClaimClicked();
                    SWRVE.EventBuilder evb;
                    evb = new SWRVE.EventBuilder();
                    evb.AddParam("item", ChestConfig.ChestName);
                    evb.AddParam("currency", "HC");
                    evb.AddParam("amount", HCAMount);
                    evb.AddParam("user_level", GameData.Instance.getPlayerLevel());

                    SWRVE.SendEvent("base.craftskip", evb);
                    SWRVE.SendUserAttributes();
                    SWRVE.SendPurchase("Base_CraftSkipTimegate", "HC", HCAMount, 1);
                } else {
                    BaseControllerRef.SetGemsShopBackgroundFullBlack();
                    BaseControllerRef.ShowGemsShop(2);
                }

            }
        }
    }

    /// <summary>
    /// Ends the craft in BaseController, opens the chest and re-enables every slot's craft button.
    /// It is used by both the claim button and the paid skip.
    /// </summary>
    public void ClaimClicked() {
        AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
        CraftNowSectionRef.SetActive(false);
        BaseControllerRef.ClaimCrateCrafted();
        IsCrafting = false;
        ReadyToClaim = false;
        ClaimButton.SetActive(false);
        OpenChest();
        BaseBuildingCrateCraftingPopupHandlerRef.SlotsStatusShouldBeUpdated();
    }

    private void OpenChest() {
        ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest> { ChestConfig };
        // Double-chest flag from remote config, inverted: when doubles are disabled, the opening
        // panel skips its double-chest button once.
        ChestOpeningPanel.SkipDoubleChestButtonOnce = !DoubleChestEnabled; //if crate crafting doubles are enabled (SWRVE) we dont skip
        ChestOpeningPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses the crafting index, or the claim index when nothing is crafting. Example: if slot 1 is
    /// crafting, slots 0 and 2 become non-interactable at 0.4 alpha, and slot 1 stays active.
    /// </summary>
    public void StatusUpdate() {
        int CrateCraftingSlotIndex = BaseControllerRef.GetCrateCraftingSlotIndex();
        if (CrateCraftingSlotIndex == -1) { // no crafting in progress, also means we can claim the items which we crafted
            CrateCraftingSlotIndex = BaseControllerRef.GetCrateClaimSlotIndex();
        }
        if (CrateCraftingSlotIndex == -1 || CrateCraftingSlotIndex == SlotId) { //no one is being crafted or claimed, this chest is the claimed one/crafted one
            CraftButtonCanvasGroup.alpha = 1.0f;
            CraftButton.interactable = true;
        } else { //another chest is being crafted either claimed
            CraftButton.interactable = false;
            CraftButtonCanvasGroup.alpha = 0.4f;
        }
    }

    /// <summary>
    /// The details panel's buy button is disabled when another slot holds either the crafting or
    /// the claim index. IsBuyButtonVisible is set to false after SetUp has received the enabled
    /// flag.
    /// </summary>
    public void ShowChestInfoPanel() {
        if (ChestConfig != null) {
            AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
            bool IsBuyButtonEnabled = true;
            //disable buy button if another crate is being crafted or claimed
            if (BaseControllerRef.GetCrateCraftingSlotIndex() > -1 && BaseControllerRef.GetCrateCraftingSlotIndex() != SlotId ||
                BaseControllerRef.GetCrateClaimSlotIndex() > -1 && BaseControllerRef.GetCrateClaimSlotIndex() != SlotId){
                IsBuyButtonEnabled = false;
            }
            CrateCraftingChestDetailsPanelHandlerRef.SetUp(BuildCost,
                Utils.timeInSecondsToDHMS(BuildTimeAmountInSeconds), this, IsBuyButtonEnabled);
            CrateCraftingChestDetailsPanelHandlerRef.ChestConfig = ChestConfig;
            CrateCraftingChestDetailsPanelHandlerRef.IsBuyButtonVisible = false;
            CrateCraftingChestDetailsPanelHandlerRef.Chest3DImage.texture = ChestCamera.targetTexture;
            CrateCraftingChestDetailsPanelHandlerRef.HeaderText.text = NameTextRef.text;
            CrateCraftingChestDetailsPanelHandlerRef.gameObject.SetActive(true);
        }
    }

}
