/*
 * Opens the upgrade panel for the player's selected slot and fills it with the current level's
 * build time, its crystal and coin price, an instant gem price and an availability code.
 * ShowUpgradePanel reads the slot from BaseController and the building's entry from the shared
 * config, then writes these values to the BaseBuildingPanel on this object. It sets the
 * controller's panel flag and, if the panel opened, pushes this object onto the window stack,
 * which OnDisable pops. RefreshUpgradePanel only re-checks coin and resource availability for a
 * panel that is already open.
 */
using UnityEngine;

public class BaseBuildingUpgradePanelHandler : MonoBehaviour
{
    public BaseController BaseController;
    private BaseBuildingPanel BuildingUpgradePanelScript;

    public void ShowUpgradePanel()
    {
        if (BuildingUpgradePanelScript == null)
        {
            BuildingUpgradePanelScript = gameObject.GetComponent<BaseBuildingPanel>();
        }

        // Clearing the flag first means any early exit leaves the panel inactive, so nothing is
        // pushed: no selection, level 0, a slot in building state, or a config that fails the
        // level check.
        BaseController.SetUpgradePanelIsActive(false);

        int ActiveSlotIndex = BaseController.GetSlotIndexSelectedByPlayer();
        int SlotBeingBuilt = BaseController.SlotBeingBuiltIndex;

        // Slot is only read after the condition below has checked ActiveSlotIndex > -1; the &&
        // short-circuit protects the default value.
        BaseSlot Slot = (ActiveSlotIndex > -1) ? BaseController.SlotList[ActiveSlotIndex] : default(BaseSlot);

        if (ActiveSlotIndex > -1 && Slot.Level >= 1 && Slot.State != BaseSlotState.STATE_BUILDING)
        {
            // This branch runs when no slot is under construction or the selected slot is the one
            // being built.
            if (ActiveSlotIndex == SlotBeingBuilt || SlotBeingBuilt == -1)
            {
                int NewLevel = Slot.Level + 1;

                // The activity handler is marked selected and also maps the slot's level to the
                // time and price entries used below.
                BaseSlotActivityHandler SlotActivityHandler = Slot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
                SlotActivityHandler.SetIsSelected(true);

                if (Slot.BuildingType != BaseBuildingType.BUILDING_NONE)
                {
                    // Every building type other than BUILDING_NONE needs an entry here; the
                    // dictionary indexer throws for a missing key.
                    BuildingConfig Config = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[Slot.BuildingType];

                    // The config must list exactly MaximumBuildLevel levels. Level 4 of max 5
                    // gives NewLevel 5, so the panel opens; level 5 of 5 gives 6 > 5, so nothing
                    // opens.
                    if (Config.MaximumBuildLevel == Config.BuildLevels.Count && 
                        Config.MaximumBuildLevel >= NewLevel)
                    {
                        BuildingUpgradePanelScript.gameObject.SetActive(true);
                        AndroidBackButtonManager.Instance.SetAndroidBackButton(HideUpgradePanel);

                        //Get BuildTime, BuildPrice and store them in the UpgradePanel
                        int BuildTimeInSecs = 0;
                        // These defaults, one hour, remain whenever the time lookup is out of
                        // range.
                        TimeUnit SwrveTimeUnit = TimeUnit.TIMEUNIT_HOUR;
                        int SwrveTimeUnitAmount = 1;
                        int TimeConfigItem = 0;
                        SlotActivityHandler.FindBuildTimeCfgLevel(out TimeConfigItem, Slot.Level);
                        if (TimeConfigItem == -1)
                        {
                            BuildTimeInSecs = 3600;
                            SwrveTimeUnit = TimeUnit.TIMEUNIT_HOUR;
                            SwrveTimeUnitAmount = 1;
                        }
                        // TimeConfigItem is 1-based, hence the -1 index; a lookup of -1 keeps the
                        // one-hour fallback.
                        if (Config.BuildTimesAsArray.Length > 0 && TimeConfigItem >= 1 && TimeConfigItem <= Config.BuildTimesAsArray.Length)
                        {
                            BuildTimeInSecs = BaseController.TimeUnitToSeconds(Config.BuildTimesAsArray[TimeConfigItem - 1].TimeUnit, Config.BuildTimesAsArray[TimeConfigItem - 1].TimeUnitsAmount);
                            SwrveTimeUnit = Config.BuildTimesAsArray[TimeConfigItem - 1].TimeUnit;
                            SwrveTimeUnitAmount = Config.BuildTimesAsArray[TimeConfigItem - 1].TimeUnitsAmount;
                            // With time gates off, only the amount shown on the panel becomes 0;
                            // BuildTimeInSecs keeps the configured value.
                            if (!BaseController.GetTimeGatesEnabled())
                            {
                                SwrveTimeUnitAmount = 0;
                            }
                        }
                        else
                        {
                            Debug.LogError("Wrong Configuration of BuildTimes...");
                        }

                        int CrystalsAmount = 0;
                        int CoinsAmount = 0;

                        int BuildPriceItem = 0;
                        SlotActivityHandler.FindBuildPriceCfgLevel(out BuildPriceItem, Slot.Level);
                        // Prices use the same 1-based indexing: BuildPriceItem 2 reads
                        // BuildPricesAsArray[1]. An out-of-range item leaves both prices at 0 and
                        // logs an error.
                        if (Config.BuildPricesAsArray.Length > 0 && BuildPriceItem >= 1 && BuildPriceItem <= Config.BuildPricesAsArray.Length)
                        {
                            CrystalsAmount = Config.BuildPricesAsArray[BuildPriceItem - 1].CrystalAmount;
                            CoinsAmount = Config.BuildPricesAsArray[BuildPriceItem - 1].CoinAmount;
                        }
                        else
                        {
                            Debug.LogError("Wrong Configuration of BuildPrices...");
                        }

                        //Set Building Name, template, description and level
                        BuildingUpgradePanelScript.SetUpgradeBuildingInformation(Config, Slot.Level);

                        //Display Building Icon
                        BuildingUpgradePanelScript.ShowBuildingIcon(true, Config.Type, Slot.Level);

                        //Set Upgrade Panel Buttons Building Info
                        BuildingUpgradePanelScript.SetBuildTime(SwrveTimeUnit, SwrveTimeUnitAmount);
                        BuildingUpgradePanelScript.SetCrystalsAmount(CrystalsAmount);
                        BuildingUpgradePanelScript.SetCoinsAmount(CoinsAmount);
                        // Integer division by the remote resource attribute (default 40), floored
                        // at 1: 100 crystals give 2 gems, and 30 crystals give 0, which is raised
                        // to 1.
                        BuildingUpgradePanelScript.SetInstantGemsAmount(Mathf.Max(CrystalsAmount / SWRVE.GetResourceAttribute<int>("BaseBuilding", "InstantUpgradeResourcePerHC", 40), 1));
                        BuildingUpgradePanelScript.SetBuildingType(Config.Type);
                        BuildingUpgradePanelScript.SetFirstBuild(false);

                        //Check the Availability of the Building Update depending on the player's level
                        int IsBuildingLevelUpAvailable = BaseController.CheckBuildingUpgradeByPlayerLevelAvailability(Config, Slot.Level + 1);                        
                        // 0 means the player's level allows the next building level; any other
                        // code is passed to the panel unchanged.
                        if (IsBuildingLevelUpAvailable == 0)
                        {
                            BuildingUpgradePanelScript.SetBuildingAvailability(0);
                        }
                        else
                        {
                            BuildingUpgradePanelScript.SetBuildingAvailability(IsBuildingLevelUpAvailable);
                        }

                        // Cost is checked only when the level check passes, so a level block's
                        // code wins over the -1 cost block.
                        if (IsBuildingLevelUpAvailable == 0)
                        {
                            bool IsBuildingCoinOrResourceUpAvailable = BaseController.CheckBuildingUpgradeByCoinsAndResourcesAvailability(Config, Slot.Level);
                            if (!IsBuildingCoinOrResourceUpAvailable)
                            {
                                BuildingUpgradePanelScript.SetBuildingAvailability(-1);
                            }
                        }

                        // This flag is what allows the window-stack push at the end.
                        BaseController.SetUpgradePanelIsActive(true);
                        BaseController.SetOnUiPanelIsShownAction(true);

                        if (BaseController.GetTutorialSeen())
                        {
                            AndroidBackButtonManager.Instance.SetAndroidBackButton(BaseController.HideUpgradePanel);
                        }
                    }
                }
            }
            else
            {
                // Another slot is already under construction, so the in-progress panel is shown
                // instead; the cleared flag means no push happens.
                BaseController.SetUpgradePanelIsActive(false);
                BaseController.SetOnUiPanelIsShownAction(false);
                BaseController.ShowUpgradeInProgressPanel();
            }

            // Runs for both outcomes, once a built slot that is not in building state has been
            // selected.
            BaseController.UpdateBuildingOrUpgradePanels();

            // Each opened panel pushes itself on the window stack; OnDisable pops the top entry,
            // so pushes and disables must stay paired. A panel that did not open is not pushed.
            if (BaseController.GetUpgradePanelIsActive())
            {
                GameData.Instance.pushWindowOnStack(gameObject);
            }
        }
    }

    public void HideUpgradePanel()
    {
    }

    public void OnDisable()
    {
        GameData.Instance.popLastWindowFromStack();
    }

    public void RefreshUpgradePanel()
    {
        // Refreshes the open panel, whose reference ShowUpgradePanel has cached.
        if (BaseController.GetUpgradePanelIsActive() && BuildingUpgradePanelScript != null)
        {
            BuildingUpgradePanelScript = gameObject.GetComponent<BaseBuildingPanel>();
            BuildingUpgradePanelScript.RefreshCoinAndResourceBuildingAvailability();
        }
    }
}
