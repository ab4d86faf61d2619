using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The base's crates, its gem shop tiles, its camera, its first-visit tutorial and its console
// commands, played through the base scene (BaseScene) as the start joins it.
public class BaseCrateTests : GameDataTest
{
    // The game's core, then the base scene, for a player who has (or has not) seen the base tutorial.
    static BaseController OpenBase(bool tutorialSeen = true, int crystals = 0, int gems = 0)
    {
        Program.CreateFirstScene();
        GameData.Instance.GetBaseBuilderData().TutorialSeen = tutorialSeen;
        GameData.Instance.addCrystals(crystals, "test");
        GameData.Instance.addGems(gems, "test", false);
        // The first scene's LiveEventsController asks for tournaments, which this build lacks: logged, as in the game.
        EngineHost.RethrowExceptions = false;
        EngineHost.Step(0f);
        EngineHost.RethrowExceptions = true;
        BaseScene.Create();
        EngineHost.Step(0.05f);
        return GameObject.Find("BaseController").GetComponent<BaseController>();
    }

    static void Tap(GameObject button)
    {
        button.GetComponent<Button>().onClick.Invoke();
    }

    // The button of that name under root.
    static Button ButtonOf(Component root, string name)
    {
        return System.Array.Find(root.gameObject.GetComponentsInChildren<Button>(true), b => b.name == name);
    }

    static int Cards(PriceListIds rarity)
    {
        int cards = 0;
        foreach (Skill skill in GameData.Instance.getSkills().Skills)
        {
            if (skill.UpgradePrices == rarity) cards += GameData.Instance.getTokenCount(skill.Id);
        }
        return cards;
    }

    // With a Crate Builder the player opens the crate popup, crafts the first crate for its 100
    // crystals; when its two hours are over it is claimed and opened: its cards and coins are the
    // player's, and the saved base has no craft left.
    [Fact]
    public void CraftCrate_ClaimedWhenDone_OpensTheChest()
    {
        BaseController controller = OpenBase(crystals: 1000);
        Assert.True(controller.AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_G, 1));
        Tap(GameObject.Find("CrateCraftingButton"));
        BaseBuildingCrateSlotHandler slot = controller.BaseBuildingCrateCraftingPopup.CrateSlots[0];
        Assert.True(slot.gameObject.activeInHierarchy);
        Assert.Equal("CHEST_NAME_CRATECRAFT1", slot.GetChestConfig().ChestName);

        // The slot's info opens the chest's details, whose craft button (shown) starts the craft.
        ButtonOf(slot, "InfoButton").onClick.Invoke();
        CrateCraftingChestDetailsPanelHandler details = slot.CrateCraftingChestDetailsPanelHandlerRef;
        Assert.True(details.CraftingForResourceButton.gameObject.activeInHierarchy);
        Tap(details.CraftingForResourceButton.gameObject);
        Assert.False(details.gameObject.activeSelf);
        Assert.Equal(900, GameData.Instance.getCrystals());
        Assert.Equal(0, controller.GetCrateCraftingSlotIndex());
        Assert.InRange(controller.GetCrateCraftingEndTime() - Utils.getSystemTimestamp(), 7199, 7200);
        Assert.Equal(0, GameData.Instance.GetBaseBuilderData().CrateCraftingSlotIndex);

        // The two hours are taken as gone by ending the craft now.
        controller.SetCrateCraftingEndTime(Utils.getSystemTimestamp());
        TestScene.Run(1.1f);
        Assert.Equal(0, controller.GetCrateClaimSlotIndex());
        Assert.True(slot.ClaimButton.activeSelf);

        int coins = GameData.Instance.getCoins();
        ButtonOf(slot, "InfoButton").onClick.Invoke();
        ButtonOf(details, "ClaimButton").onClick.Invoke();
        Assert.True(slot.ChestOpeningPanel.gameObject.activeSelf);
        Assert.Equal(coins + 50, GameData.Instance.getCoins());
        Assert.Equal(5, Cards(PriceListIds.LIST_PRICE_COMMON));
        Assert.Equal(-1, controller.GetCrateCraftingSlotIndex());
        // The opened chest's button closes it.
        ButtonOf(slot.ChestOpeningPanel, "ContinueButton").onClick.Invoke();
        Assert.False(slot.ChestOpeningPanel.gameObject.activeSelf);
        // The popup's close button closes it after the chest.
        Tap(ButtonOf(controller.BaseBuildingCrateCraftingPopup, "CloseButton").gameObject);
        Assert.False(controller.BaseBuildingCrateCraftingPopup.gameObject.activeSelf);

        EngineHost.Reset();
        GameData saved = new GameObject("GameCore").AddComponent<GameData>();
        Assert.Equal(coins + 50, saved.getCoins());
        Assert.Equal(-1, saved.GetBaseBuilderData().CrateCraftingSlotIndex);
        Assert.Equal(-1, saved.GetBaseBuilderData().CrateClaimSlotIndex);
    }

    // While the first crate crafts, choosing the second opens "finish current and start
    // next": the gems for the time left are spent, the first crate opens and the second starts
    // for its crystals.
    [Fact]
    public void FinishCurrentCrateForGems_OpensItAndStartsTheNext()
    {
        BaseController controller = OpenBase(crystals: 1000, gems: 500);
        controller.AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_G, 1);
        Tap(GameObject.Find("CrateCraftingButton"));
        BaseBuildingCrateSlotHandler first = controller.BaseBuildingCrateCraftingPopup.CrateSlots[0];
        BaseBuildingCrateSlotHandler second = controller.BaseBuildingCrateCraftingPopup.CrateSlots[1];
        first.CraftButton.onClick.Invoke();

        second.CraftButton.onClick.Invoke();
        CrateCraftingCompleteNowPanel panel = first.CrateCraftingCompleteNowPanelRef;
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(900, GameData.Instance.getCrystals());
        int price = controller.GetCraftingHCAmountFromSeconds((int)(controller.GetCrateCraftingEndTime() - Utils.getSystemTimestamp()));
        Assert.Equal(30, price);

        panel.Button.onClick.Invoke();
        Assert.Equal(500 - price, GameData.Instance.getGems());
        Assert.Equal(5, Cards(PriceListIds.LIST_PRICE_COMMON));
        Assert.Equal(600, GameData.Instance.getCrystals());
        Assert.Equal(1, controller.GetCrateCraftingSlotIndex());
        Assert.Equal(1, GameData.Instance.GetBaseBuilderData().CrateCraftingSlotIndex);
        Assert.False(panel.gameObject.activeSelf);
    }

    // Craft Now on the crafting slot: the gems for the time left (a day: 260) are spent and the
    // crate opens with its cards of each rarity. (Short of gems the gem shop opens, whose
    // ShopManager comes with the shop.)
    [Fact]
    public void CraftNow_SpendsGemsForTheTimeLeftAndOpensTheCrate()
    {
        BaseController controller = OpenBase(crystals: 1000, gems: 300);
        controller.AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_G, 1);
        Tap(GameObject.Find("CrateCraftingButton"));
        BaseBuildingCrateSlotHandler slot = controller.BaseBuildingCrateCraftingPopup.CrateSlots[2];
        slot.CraftButton.onClick.Invoke();
        Assert.Equal(400, GameData.Instance.getCrystals());
        int coins = GameData.Instance.getCoins();

        ButtonOf(slot, "CraftNowButton").onClick.Invoke();
        Assert.Equal(40, GameData.Instance.getGems());
        Assert.Equal(-1, controller.GetCrateCraftingSlotIndex());
        Assert.True(slot.ChestOpeningPanel.gameObject.activeSelf);
        Assert.Equal(coins + 400, GameData.Instance.getCoins());
        Assert.Equal(20, Cards(PriceListIds.LIST_PRICE_COMMON));
        Assert.Equal(6, Cards(PriceListIds.LIST_PRICE_RARE));
        Assert.Equal(1, Cards(PriceListIds.LIST_PRICE_EPIC));
    }

    // The gem shop's exchange tile gives its 310 crystals for 10 gems and saves; short of
    // gems it spends nothing.
    [Fact]
    public void GemShopTile_ExchangesGemsForCrystals()
    {
        BaseController controller = OpenBase(gems: 15);
        controller.ShowGemsShop(1);
        EngineHost.Step(0.05f);
        BaseShopCrystalsForGemsTileHandler tile = controller.GemsShopPanel.GetComponentInChildren<BaseShopCrystalsForGemsTileHandler>();
        Assert.Equal("310", tile.CrystalsText.text);
        Button exchange = tile.GetComponentInChildren<Button>();

        exchange.onClick.Invoke();
        Assert.Equal(5, GameData.Instance.getGems());
        Assert.Equal(310, GameData.Instance.getCrystals());
        Assert.Contains("purchase Base_GemsToCrystals 10 HC x1", SWRVE.SentItems);

        exchange.onClick.Invoke();
        Assert.Equal(5, GameData.Instance.getGems());
        Assert.Equal(310, GameData.Instance.getCrystals());
        EngineHost.Reset();
        Assert.Equal(310, new GameObject("GameCore").AddComponent<GameData>().getCrystals());
    }

    // The free gems tile gives its gems once per interval; within it, a rewarded video gives
    // them once more, but only when an ad is there (the ads have no fill unless the test loads one)
    // and only one video per interval. The claim times are saved: a restart gives nothing more.
    [Fact]
    public void FreeGemsTile_FreeOncePerInterval_ThenOneRewardedVideo()
    {
        BaseController controller = OpenBase();
        BaseBuildingShopRewardedVideoTileHandler tile = controller.GemsShopPanel.GetComponentsInChildren<BaseBuildingShopRewardedVideoTileHandler>(true)[0];
        Button claim = ButtonOf(tile, "ClaimButton");

        claim.onClick.Invoke();
        Assert.Equal(5, GameData.Instance.getGems());
        claim.onClick.Invoke();
        Assert.Equal(5, GameData.Instance.getGems());

        AdvertisementManager.Instance.TestOnlyLoadRewardedVideo();
        claim.onClick.Invoke();
        Assert.Equal(10, GameData.Instance.getGems());
        Assert.Contains("event ads.rewardedClose {where=shopfreegems, rewarded=1}", SWRVE.SentItems);
        AdvertisementManager.Instance.TestOnlyLoadRewardedVideo();
        claim.onClick.Invoke();
        Assert.Equal(10, GameData.Instance.getGems());

        EngineHost.Reset();
        controller = OpenBase();
        claim = ButtonOf(controller.GemsShopPanel.transform, "ClaimButton");
        AdvertisementManager.Instance.TestOnlyLoadRewardedVideo();
        claim.onClick.Invoke();
        Assert.Equal(10, GameData.Instance.getGems());

        // An hour later it is free again.
        GameData.Instance.GetBaseBuilderData().FreeCurrencyClaimTimestamp -= 3601;
        claim.onClick.Invoke();
        Assert.Equal(15, GameData.Instance.getGems());
    }

    // One finger drags both base cameras sideways by the viewport distance times the slide
    // speed; two fingers moving apart zoom them in along their view, down to the zoom range.
    [Fact]
    public void DragPansAndPinchZoomsTheBaseCameras()
    {
        BaseController controller = OpenBase();
        bool dragged = false;
        controller.BaseBuildingPinchToZoomAndSlideToMove.OnCameraDragAction += () => dragged = true;
        Camera camera = controller.BaseCamera;

        EngineHost.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = new Vector2(540, 960) });
        EngineHost.Step(0.05f);
        EngineHost.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Moved, position = new Vector2(324, 960) });
        EngineHost.Step(0.05f);
        Assert.True(dragged);
        // 216 px of 1080 is a fifth of the view: 0.2 x 0.5 world units.
        Assert.Equal(0.1f, camera.transform.position.x, 3);
        Assert.Equal(controller.MainCamera.transform.position, camera.transform.position);

        EngineHost.SetTouches(new Touch { position = new Vector2(500, 960) }, new Touch { fingerId = 1, position = new Vector2(600, 960) });
        EngineHost.Step(0.05f);
        EngineHost.SetTouches(new Touch { position = new Vector2(400, 960) }, new Touch { fingerId = 1, position = new Vector2(700, 960) });
        EngineHost.Step(0.05f);
        // 200 px apart x 0.3 asks for -60, held at the range's -15; each frame closes 0.3 of the gap.
        Assert.Equal(4.5f, camera.transform.position.z, 3);
        EngineHost.SetTouches();
        TestScene.Run(3f);
        Assert.Equal(15f, camera.transform.position.z, 1);
    }

    // While a panel is open over the base the camera keeps still.
    [Fact]
    public void OpenPanel_KeepsTheCameraStill()
    {
        BaseController controller = OpenBase();
        controller.SetOnUiPanelIsShownAction(true);
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(540, 960) });
        EngineHost.Step(0.05f);
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(324, 960) });
        EngineHost.Step(0.05f);
        Assert.Equal(Vector3.zero, controller.BaseCamera.transform.position);
    }

    // Console commands typed at the start of the base scene: a slot is cleared and saved, the
    // crystals set to 500 and saved, a pause start saved, the tutorial marked unseen and saved; then
    // unlocked in memory only (+50 crystals), the slots' debug info shown, and the whole base cleared
    // in memory only (the debug info follows).
    [Fact]
    public void ConsoleCommands_TypedAtTheStart()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.GetBaseBuilderData().TutorialSeen = true;
        data.GetBaseBuilderData().Slots.Add(new BaseBuilderSlotData { Id = 3, BuildingType = BaseBuildingType.BUILDING_STANDARD_A, Level = 1, State = BaseSlotState.STATE_COMPLETE });
        data.GetBaseBuilderData().Slots.Add(new BaseBuilderSlotData { Id = 4, BuildingType = BaseBuildingType.BUILDING_STANDARD_C, Level = 1, State = BaseSlotState.STATE_COMPLETE });
        data.addCrystals(20, "test");
        data.savePlayerData();
        EngineHost.Reset();
        EngineHost.RethrowExceptions = false;

        Program.Run(new System.IO.StringReader("resetbaseslot 3\nsetbasecrystals 500\npausebase\nlockbase\nunlockbase\nshowbasedebug true\nresetbase\n"), false, "BaseBuilding");

        BaseController controller = GameObject.Find("BaseController").GetComponent<BaseController>();
        Assert.True(controller.GetTutorialSeen());
        Assert.Equal(550, GameData.Instance.getCrystals());
        Assert.True(controller.ShowBaseDebugInfo);
        Text debug = controller.SlotList[4].Object.GetComponentInChildren<Text>();
        Assert.True(debug.gameObject.activeInHierarchy);
        Assert.StartsWith("Slot 4 BUILDING_NONE L0 STATE_EMPTY", debug.text);
        Assert.All(controller.SlotList, s => Assert.Equal(BaseBuildingType.BUILDING_NONE, s.BuildingType));
        Assert.Empty(controller.AlreadyBuilt);

        EngineHost.Reset();
        data = new GameObject("GameCore").AddComponent<GameData>();
        Assert.Equal(500, data.getCrystals());
        Assert.Equal(BaseSlotState.STATE_EMPTY, data.GetBaseBuilderData().Slots.Find(s => s.Id == 3).State);
        Assert.Equal(BaseBuildingType.BUILDING_STANDARD_C, data.GetBaseBuilderData().Slots.Find(s => s.Id == 4).BuildingType);
        Assert.InRange(Utils.getSystemTimestamp() - data.GetBaseBuilderData().PauseStart, 0, 5);
        Assert.False(data.GetBaseBuilderData().TutorialSeen);
    }

    // resumebase closes the pause that pausebase opened (the next update ends it and saves);
    // resetbasecrystals empties the crystals and saves.
    [Fact]
    public void ConsoleCommands_ResumeClosesThePause_CrystalsReset()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.GetBaseBuilderData().TutorialSeen = true;
        data.addCrystals(20, "test");
        data.savePlayerData();
        EngineHost.Reset();
        EngineHost.RethrowExceptions = false;

        Program.Run(new System.IO.StringReader("pausebase\nresumebase\nresetbasecrystals\n"), false, "BaseBuilding");

        EngineHost.Reset();
        data = new GameObject("GameCore").AddComponent<GameData>();
        Assert.Equal(0, data.getCrystals());
        Assert.Equal(-1, data.GetBaseBuilderData().PauseStart);
        Assert.Equal(-1, data.GetBaseBuilderData().PauseEnd);
    }

    // restartbasetut: the tutorial is to be seen again with 100 crystals, and the base reloads.
    [Fact]
    public void RestartBaseTutorial_ResetsCrystalsAndReloadsTheBase()
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        data.GetBaseBuilderData().TutorialSeen = true;
        data.addCrystals(700, "test");
        data.savePlayerData();
        EngineHost.Reset();
        EngineHost.RethrowExceptions = false;

        Program.Run(new System.IO.StringReader("restartbasetut\n"), false, "BaseBuilding");

        Assert.Equal(100, GameData.Instance.getCrystals());
        Assert.False(GameData.Instance.GetBaseBuilderData().TutorialSeen);
        Assert.Equal("BaseBuilding", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(GameObject.Find("BaseController").GetComponent<BaseController>().GetTutorialSeen());
    }

    // On the first visit a Crystal Generator stands at level 1 and the tutorial welcomes the
    // player, asks for a drag, moves the camera to its slot, opens the list on the tap and builds
    // the Armory there, then the Crate Builder at the second slot, each completed now for free;
    // it then upgrades the Generator for free, shows the completion screen, unlocks the base
    // (+50 crystals) and is gone.
    [Fact]
    public void FirstVisitTutorial_BuildsAndUpgradesForFreeThenUnlocksTheBase()
    {
        BaseController controller = OpenBase(tutorialSeen: false, crystals: 0, gems: 0);
        BaseBuildingInGameTutorial tutorial = controller.TutorialHandler;
        Button completeNow = tutorial.TapCompleteNowButton.GetComponent<Button>();
        BaseSlot generator = controller.SlotList.Find(s => s.BuildingType == BaseBuildingType.BUILDING_STANDARD_B);
        Assert.Equal(1, generator.Level);
        Assert.Equal(202, tutorial.GetTutorialState());

        TestScene.Run(3.6f);
        Assert.Equal(204, tutorial.GetTutorialState());
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(540, 960) });
        EngineHost.Step(0.05f);
        EngineHost.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(324, 960) });
        EngineHost.Step(0.05f);
        EngineHost.SetTouches();
        TestScene.Run(3.5f);
        Assert.Equal(208, tutorial.GetTutorialState());

        // The Armory at the tutorial slot, then (after 4 s of info and the camera move) the Crate
        // Builder at the second: a tap opens the list, the tile builds, Complete Now finishes it.
        BaseSlot armory = controller.SlotList[BaseBuildingConfig.Instance.TutorialStandardSlotId];
        BaseSlot crates = controller.SlotList[BaseBuildingConfig.Instance.TutorialSecondStandardSlotId];
        foreach (var step in new[] { new { Slot = armory, Type = BaseBuildingType.BUILDING_STANDARD_A, Waits = 212 },
                                     new { Slot = crates, Type = BaseBuildingType.BUILDING_STANDARD_G, Waits = 224 } })
        {
            step.Slot.Object.GetComponent<BaseSlotActivityHandler>().AddressTapOnSlot();
            TestScene.Run(0.2f);
            Assert.True(controller.BuildingsScroll.activeSelf);
            System.Array.Find(controller.BuildingsScroll.GetComponentsInChildren<BaseBuildingPanel>(),
                p => p.GetAssignedBuildingType() == step.Type).BuildUpgradeButton.onClick.Invoke();
            TestScene.Run(0.2f);
            Assert.Equal(BaseSlotState.STATE_BUILDING, step.Slot.State);
            Assert.Equal(step.Waits, tutorial.GetTutorialState());

            completeNow.onClick.Invoke();
            Assert.Equal(BaseSlotState.STATE_COMPLETE, step.Slot.State);
            Assert.Equal(1, step.Slot.Level);
            Assert.False(controller.UpgradeBuildingPanel.activeSelf);
            TestScene.Run(5.8f);
        }

        // The camera is at the Generator: its tap opens the upgrade panel, whose upgrade is free.
        Assert.Equal(233, tutorial.GetTutorialState());
        generator.Object.GetComponent<BaseSlotActivityHandler>().AddressTapOnSlot();
        TestScene.Run(0.1f);
        Assert.True(controller.UpgradeBuildingPanel.activeSelf);
        controller.UpgradeBuildingPanel.GetComponent<BaseBuildingPanel>().BuildUpgradeButton.onClick.Invoke();
        TestScene.Run(0.1f);
        Assert.Equal(BaseSlotState.STATE_BUILDING, generator.State);
        Assert.Equal(237, tutorial.GetTutorialState());
        completeNow.onClick.Invoke();
        TestScene.Run(0.1f);
        Assert.Equal(2, generator.Level);
        Assert.Equal(0, GameData.Instance.getCrystals());
        Assert.Equal(0, GameData.Instance.getGems());
        Assert.True(tutorial.TutorialCompleteScreenHandler.gameObject.activeSelf);
        Assert.False(controller.GetTutorialSeen());

        // 6 s after the completion screen the base is unlocked; 7 s later the tutorial is gone.
        TestScene.Run(6.1f);
        Assert.True(controller.GetTutorialSeen());
        Assert.Equal(50, GameData.Instance.getCrystals());
        Assert.False(tutorial.TutorialCompleteScreenHandler.gameObject.activeSelf);
        Assert.True(tutorial.BaseBuildingExitButton.activeSelf);
        TestScene.Run(7.1f);
        Assert.True(tutorial == null);
        Assert.Equal(BaseBuildingType.BUILDING_NONE, controller.TypeToLimitTap);
        Assert.Contains("event basetutorial.complete", SWRVE.SentItems);
    }

    // The zoom indicator stops listening to the camera's zoom when it is disabled.
    [Fact]
    public void ZoomIndicator_Disabled_StopsListeningToZoom()
    {
        var pinch = new GameObject("Camera").AddComponent<BaseBuildingPinchToZoomAndSlideToMove>();
        var go = new GameObject("ZoomParent");
        go.SetActive(false);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<BaseBuildingZoomParentHandler>().SwipeZoomHandler = pinch;
        go.SetActive(true);
        Assert.NotNull(pinch.OnCameraZoomAction);

        go.SetActive(false);
        Assert.Null(pinch.OnCameraZoomAction);
    }

    // Panning to a slot puts the camera's place on the main camera's view (0..1, times 10)
    // into the slide position that the slide clamps start from.
    [Fact]
    public void PanToSlot_SlidePositionIsTheCameraOnTheMainView()
    {
        EngineHost.SetScreenSize(1000, 1000);
        var main = new GameObject("MainCamera").AddComponent<Camera>();
        main.orthographic = true;
        main.orthographicSize = 5f;
        var pinch = new GameObject("Pinch").AddComponent<BaseBuildingPinchToZoomAndSlideToMove>();
        pinch.MainCamera = main;
        pinch.CamerasToAffect = new[] { new GameObject("BaseCamera").AddComponent<Camera>() };

        pinch.PanToSelectedSlotPosition(new Vector3(2f, 1f, 50f));

        Assert.Equal(new Vector3(2f, 1f, 25f), pinch.CamerasToAffect[0].transform.position);
        Assert.Equal(7f, pinch.CameraSlidePosition.x, 3);
        Assert.Equal(6f, pinch.CameraSlidePosition.y, 3);
    }

    // Without remote crate slots the crate popup opens with its slots left as they are.
    [Fact]
    public void CratePopup_WithoutRemoteCrateSlots_Opens()
    {
        string resources = System.IO.Path.Combine(SaveFolder, "Resources");
        System.IO.Directory.CreateDirectory(resources);
        System.IO.File.WriteAllText(System.IO.Path.Combine(resources, "SwrveResources.json"), "{\"BaseBuilding\": {}}");
        EngineHost.ResourcesPath = resources;
        new GameObject("GameCore").AddComponent<GameData>();
        new GameObject("AndroidBackButtonManager").AddComponent<AndroidBackButtonManager>();
        var popup = new GameObject("CrateCraftingPopup");
        popup.SetActive(false);
        var handler = popup.AddComponent<BaseBuildingCrateCraftingPopupHandler>();
        handler.CrateSlots = new BaseBuildingCrateSlotHandler[3];
        for (int i = 0; i < 3; i++)
        {
            var slot = new GameObject("CrateSlot" + i);
            slot.SetActive(false);
            handler.CrateSlots[i] = slot.AddComponent<BaseBuildingCrateSlotHandler>();
            handler.CrateSlots[i].ChestRenderTargetImageRef = slot.AddComponent<RawImage>();
            handler.CrateSlots[i].ChestCamera = slot.AddComponent<Camera>();
        }

        popup.SetActive(true);

        Assert.True(popup.activeSelf);
        Assert.Null(handler.CrateSlots[0].GetChestConfig());
    }
}
