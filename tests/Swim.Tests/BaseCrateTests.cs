using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The base's crates, its gem shop tiles, its camera, its first-visit tutorial and its console
// commands (issue 7), played through the base scene (BaseScene) as the start joins it.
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

    static int Cards(PriceListIds rarity)
    {
        int cards = 0;
        foreach (Skill skill in GameData.Instance.getSkills().Skills)
        {
            if (skill.UpgradePrices == rarity) cards += GameData.Instance.getTokenCount(skill.Id);
        }
        return cards;
    }

    // J16: with a Crate Builder the player opens the crate popup, crafts the first crate for its 100
    // crystals; when its two hours are over it is claimed and opened: its cards and coins are the
    // player's, and the saved base has no craft left.
    [Fact]
    public void CraftCrate_ClaimedWhenDone_OpensTheChest()
    {
        BaseController controller = OpenBase(crystals: 1000);
        Assert.True(controller.AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_G, 1));
        controller.OpenBaseBuildingCrateCraftingPopupFromButton();
        BaseBuildingCrateSlotHandler slot = controller.BaseBuildingCrateCraftingPopup.CrateSlots[0];
        Assert.True(slot.gameObject.activeInHierarchy);
        Assert.Equal("CHEST_NAME_CRATECRAFT1", slot.GetChestConfig().ChestName);

        slot.CraftButton.onClick.Invoke();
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
        slot.ClaimButton.GetComponent<Button>().onClick.Invoke();
        Assert.True(slot.ChestOpeningPanel.gameObject.activeSelf);
        Assert.Equal(coins + 50, GameData.Instance.getCoins());
        Assert.Equal(5, Cards(PriceListIds.LIST_PRICE_COMMON));
        Assert.Equal(-1, controller.GetCrateCraftingSlotIndex());

        EngineHost.Reset();
        GameData saved = new GameObject("GameCore").AddComponent<GameData>();
        Assert.Equal(coins + 50, saved.getCoins());
        Assert.Equal(-1, saved.GetBaseBuilderData().CrateCraftingSlotIndex);
        Assert.Equal(-1, saved.GetBaseBuilderData().CrateClaimSlotIndex);
    }

    // J17: while the first crate crafts, choosing the second opens "finish current and start
    // next": the gems for the time left are spent, the first crate opens and the second starts
    // for its crystals.
    [Fact]
    public void FinishCurrentCrateForGems_OpensItAndStartsTheNext()
    {
        BaseController controller = OpenBase(crystals: 1000, gems: 500);
        controller.AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_G, 1);
        controller.OpenBaseBuildingCrateCraftingPopupFromButton();
        BaseBuildingCrateSlotHandler first = controller.BaseBuildingCrateCraftingPopup.CrateSlots[0];
        BaseBuildingCrateSlotHandler second = controller.BaseBuildingCrateCraftingPopup.CrateSlots[1];
        first.CraftButton.onClick.Invoke();

        second.StartCrafting();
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

    // J17, Craft Now on the crafting slot: the gems for the time left (a day: 260) are spent and the
    // crate opens with its cards of each rarity. (Short of gems the gem shop opens, whose
    // ShopManager comes with the shop.)
    [Fact]
    public void CraftNow_SpendsGemsForTheTimeLeftAndOpensTheCrate()
    {
        BaseController controller = OpenBase(crystals: 1000, gems: 300);
        controller.AddBuildingAtLevel(BaseBuildingType.BUILDING_STANDARD_G, 1);
        controller.OpenBaseBuildingCrateCraftingPopupFromButton();
        BaseBuildingCrateSlotHandler slot = controller.BaseBuildingCrateCraftingPopup.CrateSlots[2];
        slot.CraftButton.onClick.Invoke();
        Assert.Equal(400, GameData.Instance.getCrystals());
        int coins = GameData.Instance.getCoins();

        slot.CraftNowClicked();
        Assert.Equal(40, GameData.Instance.getGems());
        Assert.Equal(-1, controller.GetCrateCraftingSlotIndex());
        Assert.True(slot.ChestOpeningPanel.gameObject.activeSelf);
        Assert.Equal(coins + 400, GameData.Instance.getCoins());
        Assert.Equal(20, Cards(PriceListIds.LIST_PRICE_COMMON));
        Assert.Equal(6, Cards(PriceListIds.LIST_PRICE_RARE));
        Assert.Equal(1, Cards(PriceListIds.LIST_PRICE_EPIC));
    }

    // S1: the zoom indicator stops listening to the camera's zoom when it is disabled.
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

    // S12: panning to a slot puts the camera's place on the main camera's view (0..1, times 10)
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

    // S9: without remote crate slots the crate popup opens with its slots left as they are.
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
