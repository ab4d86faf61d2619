using UnityEngine;
using Xunit;

// The space base, played through the start's BaseBuilding scene (BaseScene) after its first scene.
public class BaseTests : GameDataTest
{
    // A returning player opens the base, builds the Armory on an empty slot; when its build time has
    // passed the slot holds it at level 1, and the saved base (GameData) holds it too.
    [Fact]
    public void BuildOnEmptySlot_CompletesAndIsSaved()
    {
        BaseBuildTests.StartGame();
        BaseController controller = BaseBuildTests.OpenBaseScene();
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
        BaseBuildTests.LeaveBase();
    }
}
