using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The space base (issue 7), played as its scene would hold it: the shipped BaseBuildingConfig, a
// BaseController in MODE_GAME with the panels its Start reads, and GameData with the player's save.
public class BaseTests : GameDataTest
{
    static BaseController OpenBase()
    {
        // The first scene's core.
        new GameObject("GameCore").AddComponent<GameData>();
        new GameObject("AndroidBackButtonManager").AddComponent<AndroidBackButtonManager>();
        new GameObject("Pathfinder").AddComponent<Pathfinder>();

        // The base scene: its config object, filled from the shipped data as the scene's was.
        Object.Instantiate(Resources.Load("Config/BaseBuildingConfig"));

        var canvas = new GameObject("MainCanvas").AddComponent<Canvas>();
        var transport = new GameObject("ResourceTransport");
        transport.AddComponent<BaseBuildingFlyToTopbarHandler>();
        var inProgress = new GameObject("UpgradeInProgressPanel");
        inProgress.SetActive(false);
        var completeNow = inProgress.AddComponent<BaseBuildingCompleteNowPanel>();

        var list = new GameObject("BuildingsScroll");
        list.SetActive(false);
        var listHandler = list.AddComponent<BaseBuildingBuildingScrollHandler>();
        listHandler.BuildingsContainer = new GameObject("BuildingsContainer");

        var go = new GameObject("BaseController");
        go.SetActive(false);
        var controller = go.AddComponent<BaseController>();
        controller.ControllerMode = BaseControllerMode.MODE_GAME;
        controller.MainCanvas = canvas;
        controller.ResourceAmountText = new GameObject("Crystals").AddComponent<Text>();
        controller.PlayerLevelText = new GameObject("PlayerLevel").AddComponent<Text>();
        controller.ResourceTransportObject = transport;
        controller.UpgradeInProgressPanel = inProgress;
        completeNow.BaseController = controller;
        controller.BuildingsScroll = list;
        controller.BaseBuildingObjectivePopup = new GameObject("BaseBuildingObjectivePopup");
        controller.BaseBuildingObjectivePopup.AddComponent<BaseBuildingObjectivePopup>();
        listHandler.BaseController = controller;
        // The typewriter and the buttons handler of the scene listen to these.
        controller.OnBuildingTypewriterUpdateAction += () => { };
        controller.OnSlotIndexSelectedByPlayerChangedAction += id => { };
        go.SetActive(true);
        EngineHost.Step(0.05f);
        return controller;
    }

    // A returning player opens the base, builds the Armory on an empty slot; when its build time has
    // passed the slot holds it at level 1, and the saved base (GameData) holds it too.
    [Fact]
    public void BuildOnEmptySlot_CompletesAndIsSaved()
    {
        new GameObject("GameCore").AddComponent<GameData>().GetBaseBuilderData().TutorialSeen = true;
        GameData.Instance.savePlayerData();
        EngineHost.Reset();

        BaseController controller = OpenBase();
        Assert.Equal(7, controller.SlotList.Count);
        BaseSlot slot = controller.SlotList[3];
        Assert.Equal(BaseSlotState.STATE_EMPTY, slot.State);

        slot.Object.GetComponent<BaseSlotActivityHandler>().AddressTapOnSlot();
        Assert.Equal(3, controller.GetSlotIndexSelectedByPlayer());
        controller.StartBuilding(BaseBuildingType.BUILDING_STANDARD_A);
        Assert.Equal(BaseSlotState.STATE_BUILDING, slot.State);
        Assert.Equal(60, slot.BuildTimeEnd - slot.BuildTimeStart);
        Assert.Equal(3, controller.SlotBeingBuiltIndex);

        // Utils.getSystemTimestamp reads the wall clock, which a test cannot move on: the minute of
        // building is taken as gone by ending the build now.
        slot.BuildTimeEnd = Utils.getSystemTimestamp();
        EngineHost.Step(0.05f);

        Assert.Equal(BaseSlotState.STATE_COMPLETE, slot.State);
        Assert.Equal(1, slot.Level);
        Assert.Equal(-1, controller.SlotBeingBuiltIndex);
        BaseBuilderSlotData saved = GameData.Instance.GetBaseBuilderData().Slots.Find(s => s.Id == 3);
        Assert.Equal(BaseBuildingType.BUILDING_STANDARD_A, saved.BuildingType);
        Assert.Equal(1, saved.Level);
        Assert.Equal(BaseSlotState.STATE_COMPLETE, saved.State);
        // The Armory's level-1 bonus now counts in missions.
        Assert.Equal(0.05f, GameData.Instance.playerXPBoost);
    }
}
