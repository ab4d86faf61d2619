using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The space base as the main menu holds it (Program.CreateMainMenuScene: the base model in MODE_MENU, its
// badge, hint and card) and entering and leaving the base scene (BaseScene), with the player's save in a
// temp folder. Timers run on the wall clock: a save puts their start times into the past.
public class BaseMenuTests : GameDataTest
{
    static long Now { get { return Utils.getSystemTimestamp(); } }

    static BaseBuilderSlotData Slot(int id, BaseBuildingType type, int level, long grindStart = -1)
    {
        BaseBuilderSlotData slot = new BaseBuilderSlotData { Id = id, BuildingType = type, Level = level, State = BaseSlotState.STATE_COMPLETE };
        if (grindStart != -1)
        {
            slot.IsGrinding = true;
            slot.GrindTimeStart = grindStart;
            slot.GrindTimeEnd = grindStart + 3600;
        }
        return slot;
    }

    // A returning player's save: past the game's tutorial and the base's, at playerLevel, with crystals and slots.
    static void Save(int playerLevel, int crystals, params BaseBuilderSlotData[] slots)
    {
        GameData data = new GameObject("GameCore").AddComponent<GameData>();
        ((PlayerData)typeof(GameData).GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(data)).playerLevel = playerLevel;
        data.tutorialFirstGameplayCompleted = true;
        data.tutorialSecondGameplayCompleted = true;
        data.setBaseUnlockedNotificationSeen(true);
        data.addCrystals(crystals, "test");
        data.GetBaseBuilderData().TutorialSeen = true;
        data.GetBaseBuilderData().Slots.AddRange(slots);
        data.savePlayerData();
        EngineHost.Reset();
    }

    // The start: the first scene, then the main menu, as Program.Run loads them.
    static BaseController OpenMenu()
    {
        EngineHost.RegisterScene("BaseBuilding", BaseScene.Create);
        TestScene.OpenMainMenu();
        return UnityEngine.Object.FindObjectOfType<BaseController>();
    }

    static BaseDetailsPopupHandler OpenCard(BaseController menu)
    {
        GameObject.Find("SpaceBaseButton").GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.5f);
        return menu.BaseDetailsPopupHandlerRef;
    }

    static BaseController Base()
    {
        BaseController controller = UnityEngine.Object.FindObjectOfType<BaseController>();
        return controller != null && controller.ControllerMode == BaseControllerMode.MODE_GAME ? controller : null;
    }

    static BaseBuilderSlotData Saved(int id)
    {
        return GameData.Instance.GetBaseBuilderData().Slots.Find(s => s.Id == id);
    }

    // When the local notification of that id fires; null when none is scheduled.
    static DateTime? Scheduled(LocalPushNotificationIds id)
    {
        IDictionary scheduled = (IDictionary)typeof(PushNotificationsManager).GetField("_scheduled", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PushNotificationsManager.Instance);
        object notification = scheduled.Contains(id) ? scheduled[id] : null;
        return notification == null ? (DateTime?)null : (DateTime)notification.GetType().GetField("fireTime").GetValue(notification);
    }

    // The card shows the crystals ready of a generator that has run two hours and five minutes (3 an hour: 6 of
    // the storage's 100), clears the "building completed" note, and its Enter button loads the base scene.
    [Fact]
    public void MenuCard_ShowsCrystalsReadyAndEntersTheBase()
    {
        Save(7, 0, Slot(0, BaseBuildingType.BUILDING_STANDARD_B, 1, Now - 7500));
        BaseController menu = OpenMenu();
        Assert.Equal(BaseControllerMode.MODE_MENU, menu.ControllerMode);
        GameData.Instance.GetBaseBuilderData().BuildingCompletedSlotIdForNotification = 0;

        BaseDetailsPopupHandler card = OpenCard(menu);
        Assert.True(card.PopupRoot.activeSelf);
        Assert.True(card.PlayButtonWrapper.activeSelf);
        Assert.False(card.LockIcon.activeSelf);
        Assert.True(card.RandomBuildingWrapper.activeSelf);
        Assert.Equal("6 / 100", card.ResourceAmountToClaim.text);
        Assert.True(card.ClaimButton.interactable);
        Assert.Equal(-1, GameData.Instance.GetBaseBuilderData().BuildingCompletedSlotIdForNotification);

        card.EnterBaseButton.onClick.Invoke();
        EngineHost.Step(0.05f);
        Assert.Equal("BaseBuilding", SceneManager.GetActiveScene().name);
        Assert.NotNull(Base());
    }

    // Below the unlock level (7) the card shows the lock and the unlock hint, not the play button; a building
    // under construction is shown with its level and time left.
    [Fact]
    public void MenuCard_LockedBelowUnlockLevel_ShowsBuildingUnderConstruction()
    {
        BaseBuilderSlotData building = Slot(0, BaseBuildingType.BUILDING_STANDARD_A, 1);
        building.State = BaseSlotState.STATE_BUILDING;
        building.BuildTimeStart = Now;
        building.BuildTimeEnd = Now + 1800;
        Save(3, 0, building);
        BaseDetailsPopupHandler card = OpenCard(OpenMenu());
        Assert.False(card.PlayButtonWrapper.activeSelf);
        Assert.True(card.LockIcon.activeSelf);
        Assert.True(card.HintWrapper.activeSelf);

        EngineHost.Reset();
        Save(7, 0, building);
        card = OpenCard(OpenMenu());
        Assert.True(card.BuildingWrapper.activeSelf);
        Assert.Equal("LEVEL_PREFIX 2", card.BuildingLevelText.text);
        Assert.NotEqual("", card.BuildingTimerText.text);
    }

    // An upgraded building not yet announced and a full storage (40 hours at 3 an hour) count 2 on the badge,
    // and the hint tells of the upgrade; the base model is shown on its panel and moved away on another.
    [Fact]
    public void MenuBadgeAndHint_CountNewsAndShowTheModelOnItsPanel()
    {
        Save(7, 0, Slot(0, BaseBuildingType.BUILDING_STANDARD_A, 2), Slot(1, BaseBuildingType.BUILDING_STANDARD_B, 1, Now - 40 * 3600));
        BaseController menu = OpenMenu();
        GameData.Instance.GetBaseBuilderData().BuildingCompletedSlotIdForNotification = 0;
        TestScene.Run(1.2f);

        Assert.Equal("2", menu.MenuNotificationCount.text);
        Assert.True(menu.MenuNotificationCount.transform.parent.gameObject.activeSelf);
        Assert.True(menu.SmallNotificationHintHandler.NotificationHint.activeSelf);
        Assert.Equal("BASEMENU_UPGRADED", menu.SmallNotificationHintHandler.NotificationHintText.text);
        Transform model = GameObject.Find("SpaceBaseInMenu").transform;
        Assert.Equal(-12.59f, model.position.y, 3);

        menu.PanelsManager.currentActivePanel = new GameObject("PlayPanel").AddComponent<MenuPanel>();
        TestScene.Run(0.1f);
        Assert.Equal(987.41f, model.position.y, 2);
    }

    // Claim pays the generator's 6 crystals (two whole hours), saves them, flies crystals to the menu's
    // counter and schedules the "storage full" notification for when the emptied storage fills again (100 at 3 an
    // hour). The 300 s of the third hour are kept, and the generator's next run starts from them.
    [Fact]
    public void ClaimFromMenu_PaysSavesFliesCrystalsAndKeepsThePartOfACycle()
    {
        Save(7, 0, Slot(0, BaseBuildingType.BUILDING_STANDARD_B, 1, Now - 7500));
        BaseController menu = OpenMenu();
        BaseDetailsPopupHandler card = OpenCard(menu);

        card.ClaimButton.onClick.Invoke();
        long claimed = Now;
        Assert.Equal(6, GameData.Instance.getCrystals());
        Assert.False(Saved(0).IsGrinding);
        Assert.InRange(Saved(0).GrindStartOverride, claimed - 301, claimed - 299);
        Assert.InRange(Scheduled(LocalPushNotificationIds.NOTIFY_BASE_CLAIMCRYSTALS).Value, DateTime.Now.AddSeconds(119990), DateTime.Now.AddSeconds(120010));
        TestScene.Run(2.5f);
        Assert.Equal("6", menu.CrystalsCounter.CrystalsAmount.text);
        Assert.True(Saved(0).IsGrinding);
        Assert.InRange(Saved(0).GrindTimeStart, claimed - 301, claimed - 299);

        EngineHost.Reset();
        Assert.Equal(6, new GameObject("GameCore").AddComponent<GameData>().getCrystals());
    }

    // Reaching the base's unlock level (7) through XP schedules the "base unlocked" notification a day ahead;
    // entering the base (its tutorial) cancels it.
    [Fact]
    public void ReachingUnlockLevel_SchedulesBaseUnlockedNotification_EnteringTheBaseCancelsIt()
    {
        Save(6, 0);
        BaseController menu = OpenMenu();

        GameData.Instance.addXp(GameData.Instance.GetExperienceToLevel(7));
        Assert.Equal(7, GameData.Instance.getPlayerLevel());
        Assert.InRange(Scheduled(LocalPushNotificationIds.NOTIFY_BASE_UNLOCKED).Value, DateTime.Now.AddDays(1).AddSeconds(-10), DateTime.Now.AddDays(1));

        OpenCard(menu).EnterBaseButton.onClick.Invoke();
        TestScene.Run(0.1f);
        Assert.NotNull(Base());
        Assert.Null(Scheduled(LocalPushNotificationIds.NOTIFY_BASE_UNLOCKED));
    }

    // A run in which the generator was upgraded half an hour ago pays each side at its level's rate (the half
    // hour at 5 an hour makes 2) and the next run starts after the time those 2 took (1440 s), not 2 hours back.
    [Fact]
    public void ClaimAfterAnUpgradeInTheRun_KeepsTheUnpaidPart()
    {
        BaseBuilderSlotData generator = Slot(0, BaseBuildingType.BUILDING_STANDARD_B, 2, Now - 5400);
        generator.GrindTimeEnd = generator.LastBuildTimeEnd = Now - 1800;
        Save(7, 0, generator);
        OpenCard(OpenMenu()).ClaimButton.onClick.Invoke();
        Assert.InRange(Saved(0).GrindStartOverride, Now - 362, Now - 358);
    }

    // A claim pays at most the storage's capacity (40 hours make 120; the storage holds 100).
    [Fact]
    public void ClaimFromMenu_IsCappedAtStorageCapacity()
    {
        Save(7, 0, Slot(0, BaseBuildingType.BUILDING_STANDARD_B, 1, Now - 40 * 3600));
        OpenCard(OpenMenu()).ClaimButton.onClick.Invoke();
        Assert.Equal(100, GameData.Instance.getCrystals());
    }

    // With crystals for two crates the card's button goes to crafting: it enters the base, which opens
    // the crate popup two seconds after its first check.
    [Fact]
    public void ClaimButtonWithCratesAffordable_EntersTheBaseAndOpensCrafting()
    {
        Save(7, 350, Slot(0, BaseBuildingType.BUILDING_STANDARD_G, 1));
        BaseDetailsPopupHandler card = OpenCard(OpenMenu());
        Assert.Equal("2 / 3", card.ResourceAmountToClaim.text);

        card.ClaimButton.onClick.Invoke();
        Assert.True(GameData.Instance.ShowCraftingMenuOnBaseEnter);
        EngineHost.Step(0.05f);
        BaseController inBase = Base();
        Assert.False(inBase.BaseBuildingCrateCraftingPopup.gameObject.activeSelf);
        TestScene.Run(3.5f);
        Assert.True(inBase.BaseBuildingCrateCraftingPopup.gameObject.activeSelf);
        Assert.False(GameData.Instance.ShowCraftingMenuOnBaseEnter);
    }

    // Entering the base pays what the generator made while the player was away (6 for two hours and five
    // minutes) on the first frame, saves it, and the generator runs on from the unpaid 300 s.
    [Fact]
    public void EnteringTheBase_PaysOfflineProduction()
    {
        Save(7, 0, Slot(0, BaseBuildingType.BUILDING_STANDARD_B, 1, Now - 7500));
        EngineHost.RethrowExceptions = false;
        Program.CreateFirstScene();
        BaseScene.Create();
        TestScene.Run(0.1f);

        Assert.Equal(6, GameData.Instance.getCrystals());
        Assert.Equal("6", Base().ResourceAmountText.text);
        Assert.True(Saved(0).IsGrinding);
        Assert.InRange(Saved(0).GrindTimeStart, Now - 301, Now - 299);
        EngineHost.Reset();
        Assert.Equal(6, new GameObject("GameCore").AddComponent<GameData>().getCrystals());
    }

    // The exit button asks first; "exit" schedules the "storage full" notification and goes back to the
    // main menu, whose base model then shows the same save.
    [Fact]
    public void LeavingTheBase_AsksThenReturnsToTheMenu()
    {
        Save(7, 0, Slot(0, BaseBuildingType.BUILDING_STANDARD_B, 1, Now - 600));
        BaseController menu = OpenMenu();
        OpenCard(menu).EnterBaseButton.onClick.Invoke();
        TestScene.Run(0.1f);
        BaseController inBase = Base();

        GameObject.Find("ExitButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(inBase.ExitToMenuPopupScreen.gameObject.activeSelf);
        inBase.ExitToMenuPopupScreen.firstButtonText.transform.parent.GetComponent<Button>().onClick.Invoke();
        // Nothing produced yet (the first hour is not over): 100 crystals at 3 an hour fill the storage in 120000 s.
        Assert.InRange(Scheduled(LocalPushNotificationIds.NOTIFY_BASE_CLAIMCRYSTALS).Value, DateTime.Now.AddSeconds(119990), DateTime.Now.AddSeconds(120010));
        TestScene.Run(0.1f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(BaseControllerMode.MODE_MENU, UnityEngine.Object.FindObjectOfType<BaseController>().ControllerMode);
    }

    // A grind rate given per day is the amount over the day's seconds (it was divided by 0).
    [Fact]
    public void GrindRatePerDay_IsPerSecondOfTheDay()
    {
        BaseController controller = new GameObject("BaseController").AddComponent<BaseController>();
        Assert.Equal(2f, controller.GrindAmountPerSecond(TimeUnit.TIMEUNIT_DAY, 1, 172800f));
    }

    // A building under its first construction (level 0) adds no storage, no crafting factor and no grind rate
    // (these read its level-1 entry, index -1).
    [Theory]
    [InlineData(BaseBuildingType.BUILDING_STANDARD_F)]
    [InlineData(BaseBuildingType.BUILDING_STANDARD_G)]
    [InlineData(BaseBuildingType.BUILDING_STANDARD_B)]
    public void BuildingUnderFirstConstruction_CountsForNothing(BaseBuildingType type)
    {
        BaseBuilderSlotData building = Slot(0, type, 0);
        building.State = BaseSlotState.STATE_BUILDING;
        building.BuildTimeStart = Now;
        building.BuildTimeEnd = Now + 1800;
        Save(7, 0, Slot(1, BaseBuildingType.BUILDING_STANDARD_B, 1, Now - 600), building);
        BaseController menu = OpenMenu();

        Assert.Equal(100, menu.GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL));
        Assert.Equal(0f, menu.GetCraftingDecreeseTimeFactor());
        Assert.InRange(menu.SecondsLeftToFullResourceCapacity(), 119999, 120000);
    }

    // A building with a single level keeps its own storage and grind tables when the remote config has none
    // (the one-entry defaults gave capacity 0 and threw for the generator).
    [Fact]
    public void SingleLevelBuildings_KeepTheirTablesWithoutRemoteConfig()
    {
        new GameObject("GameCore").AddComponent<GameData>();
        GameObject prefab = (GameObject)Resources.Load("Config/BaseBuildingConfig");
        BuildingConfig[] buildings = prefab.GetComponent<BaseBuildingConfig>().BuildingsConfiguration;
        for (int i = 0; i < buildings.Length; i++)
        {
            buildings[i].MaximumBuildLevel = 1;
            FirstOnly(buildings[i].BuildLevels);
            FirstOnly(buildings[i].BuildPrices);
            FirstOnly(buildings[i].BuildTimes);
            FirstOnly(buildings[i].GrindLevels);
            FirstOnly(buildings[i].StorageLevels);
            FirstOnly(buildings[i].CraftLevels);
        }
        UnityEngine.Object.Instantiate(prefab);

        Dictionary<BaseBuildingType, BuildingConfig> configs = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary;
        Assert.Equal(100, configs[BaseBuildingType.BUILDING_STANDARD_F].StorageLevelsAsArray[0].GrindStorageCapacity);
        Assert.Equal(3f, configs[BaseBuildingType.BUILDING_STANDARD_B].GrindLevelsAsArray[0].AmountPerTime);
        Assert.Equal(1f, configs[BaseBuildingType.BUILDING_STANDARD_G].CraftLevelsAsArray[0].CraftingTimeDecreseFactorAmount);
    }

    static void FirstOnly<T>(List<T> list)
    {
        if (list.Count > 1)
        {
            list.RemoveRange(1, list.Count - 1);
        }
    }
}
