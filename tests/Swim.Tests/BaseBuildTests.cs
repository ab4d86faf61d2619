using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Building in the space base, played through the start's "BaseBuilding" scene (BaseScene) after its
// first scene, with the player's save in a temp folder. A tap is the onClick of the button the scene made.
public class BaseBuildTests : GameDataTest, IDisposable
{
    BaseController controller;

    static long Now
    {
        get { return Utils.getSystemTimestamp(); }
    }

    static BaseBuilderSlotData Slot(int id, BaseBuildingType type, int level, BaseSlotState state = BaseSlotState.STATE_COMPLETE)
    {
        return new BaseBuilderSlotData { Id = id, Tier = 1, BuildingType = type, Level = level, State = state };
    }

    // A slot whose building reaches its next level in secondsLeft.
    static BaseBuilderSlotData Building(int id, BaseBuildingType type, int level, long secondsLeft)
    {
        BaseBuilderSlotData slot = Slot(id, type, level, BaseSlotState.STATE_BUILDING);
        slot.BuildTimeStart = Now - 10;
        slot.BuildTimeEnd = Now + secondsLeft;
        return slot;
    }

    // The game starts (first scene), the player has these currencies and this saved base (tutorial seen),
    // then the base scene opens and plays its first frame.
    void Open(int crystals, int gems, int coins, params BaseBuilderSlotData[] slots)
    {
        Open(crystals, gems, coins, data => data.Slots.AddRange(slots));
    }

    void Open(int crystals, int gems, int coins, Action<BaseBuilderData> save)
    {
        StartGame();
        GameData game = GameData.Instance;
        game.resetCrystals();
        game.addCrystals(crystals, "Test");
        game.spendGems(game.getGems());
        game.addGems(gems, "Test", false);
        game.spendCoins(game.getCoins());
        game.addCoins(coins, "Test", false);
        save(game.GetBaseBuilderData());
        controller = OpenBaseScene();
        buttons = UnityEngine.Object.FindObjectOfType<BaseBuildingButtonsHandler>();
    }

    // The game's first scene.
    internal static void StartGame()
    {
        Program.CreateFirstScene();
        // The first scene's LiveEventsController asks for tournaments, which this build lacks: logged, as in the game.
        EngineHost.RethrowExceptions = false;
        TestScene.Run(0.1f);
        EngineHost.RethrowExceptions = true;
    }

    // The base scene opens for a player who has seen its tutorial, and plays its first frame.
    internal static BaseController OpenBaseScene()
    {
        GameData.Instance.GetBaseBuilderData().TutorialSeen = true;
        BaseScene.Create();
        EngineHost.Step(0.05f);
        return GameObject.Find("BaseController").GetComponent<BaseController>();
    }

    // The player leaves the base: its scene unloads while the game's core stays.
    internal static void LeaveBase()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        EngineHost.Step(0f);
    }

    void IDisposable.Dispose()
    {
        LeaveBase();
        Dispose();
    }

    void Tap(int slotId)
    {
        controller.SlotList[slotId].Object.GetComponent<BaseSlotActivityHandler>().AddressTapOnSlot();
    }

    static void Click(GameObject button)
    {
        button.GetComponent<Button>().onClick.Invoke();
    }

    BaseBuilderSlotData Saved(int slotId)
    {
        return GameData.Instance.GetBaseBuilderData().Slots.Find(s => s.Id == slotId);
    }

    BaseBuildingPanel Tile(BaseBuildingType type)
    {
        GameObject container = controller.BuildingsScroll.GetComponent<BaseBuildingBuildingScrollHandler>().BuildingsContainer;
        return container.GetComponentsInChildren<BaseBuildingPanel>().Single(t => t.GetAssignedBuildingType() == type);
    }

    BaseBuildingButtonsHandler buttons;

    // The saved base comes back (buildings, levels, the build in progress); a pause the game was closed in
    // ends at most 300 s after it began and moves the build on by its length; the buildings' bonuses are set for
    // missions.
    [Fact]
    public void OpenBase_RestoresSavedBaseEndsOpenPauseAndSetsBonuses()
    {
        long buildEnd = 0;
        Open(120, 0, 0, data =>
        {
            data.Slots.Add(Slot(2, BaseBuildingType.BUILDING_STANDARD_A, 2));
            data.Slots.Add(Slot(5, BaseBuildingType.BUILDING_STANDARD_C, 3));
            data.Slots.Add(Slot(6, BaseBuildingType.BUILDING_STANDARD_E, 1));
            data.Slots.Add(Building(4, BaseBuildingType.BUILDING_STANDARD_B, 1, 1000));
            buildEnd = data.Slots[3].BuildTimeEnd;
            data.PauseStart = Now - 100;
        });

        Assert.Equal(7, controller.SlotList.Count);
        BaseSlot armory = controller.SlotList[2];
        Assert.Equal(BaseBuildingType.BUILDING_STANDARD_A, armory.BuildingType);
        Assert.Equal(2, armory.Level);
        Assert.Equal(3, armory.MaxLevel);
        Assert.Contains(armory.Object.GetComponentsInChildren<Animator>(), a => a.gameObject.name == "Buildings");
        Assert.Equal(BaseSlotState.STATE_EMPTY, controller.SlotList[0].State);
        Assert.Equal(4, controller.SlotBeingBuiltIndex);
        Assert.Equal(4, controller.AlreadyBuilt.Count);
        Assert.Equal("120", controller.ResourceAmountText.text);

        // The pause ended when the game was opened again: 100 s, added to the build's end, and the pause is cleared.
        Assert.InRange(controller.SlotList[4].BuildTimeEnd - buildEnd, 99, 101);
        Assert.Equal(-1, GameData.Instance.GetBaseBuilderData().PauseStart);
        Assert.Equal(controller.SlotList[4].BuildTimeEnd, Saved(4).BuildTimeEnd);

        GameData game = GameData.Instance;
        Assert.Equal(0.1f, game.playerXPBoost);
        Assert.Equal(0.1f, game.playerHPBoost);
        Assert.Equal(2, game.playerArmourTier);
        Assert.Equal(0.15f, game.CoinsDropRateBoost);
        Assert.Equal(0.05f, game.robotDamageBoost);
        Assert.Equal(0.05f, game.robotHPBoost);
        Assert.Equal(1, game.robotTier);
    }

    // A tap on a slot under construction selects it and puts the complete-now (with its gem price) and cancel
    // buttons on it, and types its name; a second tap unselects it and the buttons go.
    [Fact]
    public void TapSlotBeingBuilt_ShowsCompleteNowAndCancelAndName()
    {
        Open(0, 0, 0, Building(1, BaseBuildingType.BUILDING_STANDARD_A, 0, 1000));

        Tap(1);

        Assert.Equal(1, controller.GetSlotIndexSelectedByPlayer());
        Assert.Same(controller.SlotList[1].Object.transform, buttons.transform.parent);
        Assert.True(buttons.CNButton.activeSelf);
        Assert.True(buttons.CButton.activeSelf);
        Assert.False(buttons.BButton.activeSelf);
        int price = controller.GetHCAmountFromSeconds((int)(controller.SlotList[1].BuildTimeEnd - Now));
        Assert.Equal(price.ToString(), buttons.CNButton.GetComponentInChildren<Text>().text);
        Assert.Equal("BASE_BUILD_BUILDING BASE_BUILDING_NAME_A", GameObject.Find("BuildingName").GetComponent<IngameTextHandler>().textBase.text);

        Tap(1);
        Assert.Equal(-1, controller.GetSlotIndexSelectedByPlayer());
        Assert.False(buttons.gameObject.activeSelf);
    }

    // A tap on an empty slot opens the list of what it can take (not what is already built); building the
    // Armory spends its price, saves the build, and when its minute is over the building stands at level 1.
    [Fact]
    public void BuildOnEmptySlot_SpendsPriceAndCompletes()
    {
        Open(80, 0, 0, Slot(0, BaseBuildingType.BUILDING_STANDARD_B, 1));

        Tap(3);
        Assert.True(controller.BuildingsScroll.activeSelf);
        GameObject container = controller.BuildingsScroll.GetComponent<BaseBuildingBuildingScrollHandler>().BuildingsContainer;
        Assert.Equal(6, container.transform.childCount);
        BaseBuildingPanel armory = Tile(BaseBuildingType.BUILDING_STANDARD_A);
        Assert.Equal("50", armory.Resource1Amount.text);
        Assert.Equal("1M", armory.BuildingTime.text);

        Click(armory.BuildUpgradeButton.gameObject);

        Assert.Equal(30, GameData.Instance.getCrystals());
        Assert.False(controller.BuildingsScroll.activeSelf);
        BaseSlot slot = controller.SlotList[3];
        Assert.Equal(BaseSlotState.STATE_BUILDING, slot.State);
        Assert.Equal(60, slot.BuildTimeEnd - slot.BuildTimeStart);
        Assert.Equal(BaseSlotState.STATE_BUILDING, Saved(3).State);

        slot.BuildTimeEnd = Now;
        EngineHost.Step(0.05f);
        Assert.Equal(1, slot.Level);
        Assert.Equal(BaseSlotState.STATE_COMPLETE, Saved(3).State);
        Assert.True(controller.BaseBuildingObjectivePopup.activeSelf);
        Assert.Equal("BASE_BUILDING_NAME_A BASE_BUILD_LEVEL", controller.BaseBuildingObjectivePopup.GetComponent<BaseBuildingObjectivePopup>().ContentsText.text);
    }

    // Short of crystals, the popup offers the missing ones for gems (31 a gem, rounded up); buying them buys
    // the building at once. Short of gems too, the gem shop opens on its gems section and nothing is spent.
    [Theory]
    [InlineData(10, 9, 0, BaseSlotState.STATE_BUILDING)]
    [InlineData(0, 0, 20, BaseSlotState.STATE_EMPTY)]
    public void BuildShortOfCrystals_BuysThemWithGems(int gems, int gemsAfter, int crystalsAfter, BaseSlotState state)
    {
        Open(20, gems, 0);
        Tap(3);
        Click(Tile(BaseBuildingType.BUILDING_STANDARD_A).BuildUpgradeButton.gameObject);
        Assert.True(controller.BaseBuildingPopup.IsOpened());
        Assert.Equal("30", controller.BaseBuildingPopup.ResourcesInTheMiddleText.text);

        Click(controller.BaseBuildingPopup.firstButtonText.transform.parent.gameObject);

        Assert.False(controller.BaseBuildingPopup.IsOpened());
        Assert.Equal(gemsAfter, GameData.Instance.getGems());
        Assert.Equal(crystalsAfter, GameData.Instance.getCrystals());
        Assert.Equal(state, controller.SlotList[3].State);
        Assert.Equal(gems == 0, controller.GemsShopPanel.activeSelf);
    }

    // A tap on a built slot opens its upgrade panel with the next level's price and time; upgrading spends
    // crystals and coins and starts the 30-minute upgrade.
    [Fact]
    public void UpgradeBuilding_SpendsPriceAndStartsUpgrade()
    {
        Open(200, 0, 100, Slot(2, BaseBuildingType.BUILDING_STANDARD_A, 1));

        Tap(2);
        Assert.True(controller.UpgradeBuildingPanel.activeSelf);
        BaseBuildingPanel panel = controller.UpgradeBuildingPanel.GetComponent<BaseBuildingPanel>();
        Assert.Equal("150", panel.Resource1Amount.text);
        Assert.Equal("100", panel.Resource2Amount.text);
        Assert.Equal("30M", panel.BuildingTime.text);

        Click(panel.BuildUpgradeButton.gameObject);

        Assert.Equal(50, GameData.Instance.getCrystals());
        Assert.Equal(0, GameData.Instance.getCoins());
        Assert.False(controller.UpgradeBuildingPanel.activeSelf);
        BaseSlot slot = controller.SlotList[2];
        Assert.Equal(BaseSlotState.STATE_BUILDING, slot.State);
        Assert.Equal(1800, slot.BuildTimeEnd - slot.BuildTimeStart);
        Assert.Equal(2, controller.SlotBeingBuiltIndex);
        Assert.Equal(BaseSlotState.STATE_BUILDING, Saved(2).State);
    }

    // The instant upgrade costs price / 40 gems (at least 1) and no crystals; the building is at the next level.
    [Fact]
    public void InstantUpgrade_ChargesGemsOnce()
    {
        Open(0, 10, 0, Slot(2, BaseBuildingType.BUILDING_STANDARD_A, 1));
        Tap(2);
        BaseBuildingPanel panel = controller.UpgradeBuildingPanel.GetComponent<BaseBuildingPanel>();
        Assert.Equal("3", panel.GemsAmount.text);

        Click(panel.InstantUpgradeButton.gameObject);

        Assert.Equal(7, GameData.Instance.getGems());
        Assert.Equal(2, controller.SlotList[2].Level);
        Assert.Equal(BaseSlotState.STATE_COMPLETE, Saved(2).State);
        Assert.Equal(-1, controller.SlotBeingBuiltIndex);
    }

    // Complete now on the slot's button charges the price of the time left and the building is done;
    // short of gems, the shop opens and the build goes on.
    [Theory]
    [InlineData(50, true)]
    [InlineData(1, false)]
    public void CompleteNowFromButton_ChargesTimePrice(int gems, bool done)
    {
        Open(0, gems, 0, Building(2, BaseBuildingType.BUILDING_STANDARD_A, 1, 1000));
        Tap(2);
        int price = int.Parse(buttons.CNButton.GetComponentInChildren<Text>().text);
        Assert.True(price > 1);

        Click(buttons.CNButton);

        Assert.Equal(done ? gems - price : gems, GameData.Instance.getGems());
        Assert.Equal(done ? 2 : 1, controller.SlotList[2].Level);
        Assert.Equal(done ? BaseSlotState.STATE_COMPLETE : BaseSlotState.STATE_BUILDING, Saved(2).State);
        Assert.Equal(!done, controller.GemsShopPanel.activeSelf);
    }

    // With one building under construction, selecting another built slot opens the in-progress panel;
    // completing there charges the time price once, and the selected slot's upgrade panel opens.
    [Fact]
    public void CompleteNowInProgressPanel_ChargesOnceAndOpensSelectedUpgrade()
    {
        Open(0, 50, 0, Building(2, BaseBuildingType.BUILDING_STANDARD_A, 1, 1000), Slot(5, BaseBuildingType.BUILDING_STANDARD_C, 1));
        Tap(5);
        Assert.True(controller.UpgradeInProgressPanel.activeSelf);
        BaseBuildingCompleteNowPanel panel = controller.UpgradeInProgressPanel.GetComponent<BaseBuildingCompleteNowPanel>();
        EngineHost.Step(0.05f);
        int price = int.Parse(panel.AmountText.text);

        Click(panel.Button.gameObject);

        Assert.Equal(50 - price, GameData.Instance.getGems());
        Assert.Equal(2, controller.SlotList[2].Level);
        Assert.Equal(BaseSlotState.STATE_COMPLETE, Saved(2).State);
        EngineHost.Step(0.05f);
        Assert.True(controller.UpgradeBuildingPanel.activeSelf);
        Assert.Equal(5, controller.GetSlotIndexSelectedByPlayer());
    }

    // Cancelling a first build leaves the slot empty and the building can be built again; nothing is given back.
    [Fact]
    public void CancelBuild_EmptiesSlot()
    {
        Open(100, 0, 0);
        Tap(3);
        Click(Tile(BaseBuildingType.BUILDING_STANDARD_A).BuildUpgradeButton.gameObject);
        Assert.Equal(50, GameData.Instance.getCrystals());

        Click(buttons.CButton);

        BaseSlot slot = controller.SlotList[3];
        Assert.Equal(BaseSlotState.STATE_EMPTY, slot.State);
        Assert.Equal(BaseBuildingType.BUILDING_NONE, slot.BuildingType);
        Assert.Equal(-1, controller.SlotBeingBuiltIndex);
        Assert.Equal(-1, controller.GetSlotIndexSelectedByPlayer());
        Assert.DoesNotContain(BaseBuildingType.BUILDING_STANDARD_A, controller.AlreadyBuilt);
        Assert.Equal(BaseSlotState.STATE_EMPTY, Saved(3).State);
        Assert.Equal(50, GameData.Instance.getCrystals());
    }

    // A tap on a building at its top level opens the max panel, not the upgrade panel; closing unselects it.
    [Fact]
    public void TapMaxLevelBuilding_ShowsMaxPanel()
    {
        Open(0, 0, 0, Slot(2, BaseBuildingType.BUILDING_STANDARD_A, 3));

        Tap(2);

        Assert.True(controller.MaxBuildingPanel.activeSelf);
        Assert.True(controller.GetMaxPanelIsActive());
        Assert.False(controller.UpgradeBuildingPanel.activeSelf);
        Assert.Equal("BASE_BUILDING_NAME_A - BASE_BUILD_LEVEL", controller.MaxBuildingPanel.GetComponent<BaseBuildingPanel>().BuildingName.text);

        Click(controller.MaxBuildingPanel.GetComponent<BaseBuildingPanel>().CloseButton.gameObject);
        Assert.False(controller.MaxBuildingPanel.activeSelf);
        Assert.Equal(-1, controller.GetSlotIndexSelectedByPlayer());
    }

    // Repairing a disabled building costs its level's crystal price; short of crystals, the popup sells that
    // price in crystals for gems (150 at 31 a gem: 5), and buying them repairs it. The repair button shows only on a
    // disabled building.
    [Theory]
    [InlineData(200, 0, 50, 0)]
    [InlineData(100, 5, 100, 0)]
    public void Repair_SpendsCrystalsAndEnablesBuilding(int crystals, int gems, int crystalsAfter, int gemsAfter)
    {
        BaseBuilderSlotData damaged = Slot(2, BaseBuildingType.BUILDING_STANDARD_A, 2);
        damaged.IsDisabled = true;
        Open(crystals, gems, 0, damaged);
        Tap(2);
        BaseBuildingRepairPanel repair = controller.RepairBuildingPanel.GetComponent<BaseBuildingRepairPanel>();
        GameObject repairButton = buttons.GetComponentsInChildren<Button>().Single(b => b.name == "RepairButton").gameObject;
        Click(repairButton);
        Assert.Equal("150", repair.Resource1Amount.text);

        Click(repair.BuildUpgradeButton.gameObject);
        if (gems > 0)
        {
            Click(controller.BaseBuildingPopup.firstButtonText.transform.parent.gameObject);
        }

        Assert.Equal(crystalsAfter, GameData.Instance.getCrystals());
        Assert.Equal(gemsAfter, GameData.Instance.getGems());
        Assert.False(controller.SlotList[2].IsDisabled);
        Assert.False(Saved(2).IsDisabled);
        Assert.False(controller.RepairBuildingPanel.activeSelf);
        Tap(2);
        Assert.False(repairButton.activeSelf);
    }

    // Escape closes the repair panel, the crate popup and the gem shop (opened by an instant upgrade short of gems),
    // and otherwise asks to leave the base.
    [Fact]
    public void EscapeClosesTheOpenPanel_ElseAsksToLeave()
    {
        BaseBuilderSlotData damaged = Slot(2, BaseBuildingType.BUILDING_STANDARD_A, 2);
        damaged.IsDisabled = true;
        Open(0, 0, 0, damaged, Slot(3, BaseBuildingType.BUILDING_STANDARD_G, 1), Slot(4, BaseBuildingType.BUILDING_STANDARD_C, 1));
        Action escape = () => { EngineHost.SetKey(KeyCode.Escape, true); EngineHost.SetKey(KeyCode.Escape, false); EngineHost.Step(0.05f); };
        Tap(2);
        Click(GameObject.Find("RepairButton"));
        Assert.True(controller.RepairBuildingPanel.activeSelf);
        escape();
        Assert.False(controller.RepairBuildingPanel.activeSelf);
        Click(GameObject.Find("CrateCraftingButton"));
        Assert.True(controller.BaseBuildingCrateCraftingPopup.gameObject.activeSelf);
        escape();
        Assert.False(controller.BaseBuildingCrateCraftingPopup.gameObject.activeSelf);
        Tap(4);
        Click(controller.UpgradeBuildingPanel.GetComponent<BaseBuildingPanel>().InstantUpgradeButton.gameObject);
        Assert.True(controller.GemsShopPanel.activeSelf);
        escape();
        Assert.False(controller.GemsShopPanel.activeSelf);
        Assert.False(controller.ExitToMenuPopupScreen.gameObject.activeSelf);
        escape();
        Assert.True(controller.ExitToMenuPopupScreen.gameObject.activeSelf);
    }

    // The repair panel's close button closes it, also after the gem shop was opened from it (too few crystals and
    // gems) and closed by a tap on its background.
    [Fact]
    public void RepairPanelCloseButton_ClosesItAfterTheGemShop()
    {
        BaseBuilderSlotData damaged = Slot(2, BaseBuildingType.BUILDING_STANDARD_A, 2);
        damaged.IsDisabled = true;
        Open(0, 0, 0, damaged);
        Tap(2);
        Click(GameObject.Find("RepairButton"));
        BaseBuildingRepairPanel repair = controller.RepairBuildingPanel.GetComponent<BaseBuildingRepairPanel>();
        Click(repair.BuildUpgradeButton.gameObject);
        Click(controller.BaseBuildingPopup.firstButtonText.transform.parent.gameObject);
        Assert.True(controller.GemsShopPanel.activeSelf);
        Click(controller.GemsShopPanel.GetComponent<BaseShpPanelSnapHandler>().BlackBackgroundClickable);
        Assert.False(controller.GemsShopPanel.activeSelf);
        Assert.True(controller.RepairBuildingPanel.activeSelf);
        Click(repair.GetComponentsInChildren<Button>().Single(b => b.name == "CloseButton").gameObject);
        Assert.False(controller.RepairBuildingPanel.activeSelf);
    }

    // The base's crate button while the Crate Builder is being built shows its hint instead of the popup.
    [Fact]
    public void CrateButtonWhileCrateBuilderIsBuilt_ShowsTheHint()
    {
        Open(0, 0, 0, Building(3, BaseBuildingType.BUILDING_STANDARD_G, 0, 1000));
        Click(GameObject.Find("CrateCraftingButton"));
        TestScene.Run(2f);
        Assert.Equal("BASE_BUILD_CRAFT_ICON_BUILDPROGRESS", controller.CrateCraftingButtonHint.GetComponentInChildren<Text>().text);
        Assert.False(controller.BaseBuildingCrateCraftingPopup.gameObject.activeSelf);
    }

    // With no Crate Builder the crate button opens the building list with the hint on the Crate Builder's tile.
    [Fact]
    public void CrateButtonWithoutCrateBuilder_ShowsTheBuildingListWithItsHint()
    {
        Open(0, 0, 0);
        Click(GameObject.Find("CrateCraftingButton"));
        TestScene.Run(2f);
        Assert.True(controller.BuildingsScroll.activeSelf);
        Assert.Equal("BASE_BUILD_CRAFT_ICON_BUILDFIRST", Tile(BaseBuildingType.BUILDING_STANDARD_G).ButtonHint.GetComponentInChildren<Text>().text);
    }

    // When the config has no price and time for the next level (a level listed twice leaves a gap), the
    // upgrade panel opens with the hour it falls back to instead of failing, and the instant upgrade works.
    [Fact]
    public void UpgradePanelWithoutNextLevelPriceOrTime_FallsBackToAnHour()
    {
        Open(0, 1, 0, Slot(2, BaseBuildingType.BUILDING_STANDARD_A, 1));
        BuildingConfig armory = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[BaseBuildingType.BUILDING_STANDARD_A];
        armory.BuildTimesAsArray[1] = null;
        armory.BuildPricesAsArray[1] = null;

        Tap(2);

        Assert.True(controller.UpgradeBuildingPanel.activeSelf);
        BaseBuildingPanel panel = controller.UpgradeBuildingPanel.GetComponent<BaseBuildingPanel>();
        Assert.Equal("1H", panel.BuildingTime.text);
        Click(panel.InstantUpgradeButton.gameObject);
        Assert.Equal(2, controller.SlotList[2].Level);
    }

    // A Coin Mint that is gone no longer gives its drop bonus.
    [Fact]
    public void RemovedCoinMint_LosesDropBonus()
    {
        Open(0, 0, 0, Slot(5, BaseBuildingType.BUILDING_STANDARD_C, 1));
        Assert.Equal(0.05f, GameData.Instance.CoinsDropRateBoost);

        ConsoleCommandManager.RunConsoleCommand("resetbaseslot 5");

        Assert.Equal(BaseBuildingType.BUILDING_NONE, Saved(5).BuildingType);
        Assert.Equal(0f, GameData.Instance.CoinsDropRateBoost);
    }

    // A building type the config disables cannot be placed: false, not a failed lookup.
    [Fact]
    public void AddBuildingOfDisabledType_ReturnsFalse()
    {
        BaseBuildingConfig config = ((GameObject)Resources.Load("Config/BaseBuildingConfig")).GetComponent<BaseBuildingConfig>();
        config.BuildingsConfiguration[3].Enabled = false;
        Open(0, 0, 0);

        Assert.False(controller.AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_D, 1));
        Assert.True(controller.AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_C, 1));
    }
}
