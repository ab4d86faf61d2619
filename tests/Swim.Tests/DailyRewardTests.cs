using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Daily rewards as the main menu holds them (DailyRewardsMenu): the daily login panel, the event calendar panel
// and the calendar popup, with the rewards and calendars of remote config and the player's save in a temp folder.
// Days turn on the wall clock: tests move the saved collect time into the past, and a test calendar starts two
// days before today.
public class DailyRewardTests : GameDataTest
{
    static PlayerData Data { get { return (PlayerData)typeof(GameData).GetField("_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameData.Instance); } }

    static DailyRewardPanel OpenPanel(string button, string panel)
    {
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
        TestScene.Run(0.1f);
        return GameObject.Find(panel).GetComponent<DailyRewardPanel>();
    }

    static GameObject Under(Component root, string name)
    {
        foreach (Transform child in root.transform)
        {
            if (child.name == name) return child.gameObject;
            GameObject found = Under(child, name);
            if (found != null) return found;
        }
        return null;
    }

    static void Tap(Component root, string button)
    {
        Under(root, button).GetComponent<Button>().onClick.Invoke();
    }

    // The game's resources with a remote-config calendar "TestEvent" of five days that started two days ago.
    void CalendarStartedTwoDaysAgo(string deeplink = "", string rows = "1")
    {
        string resources = Path.Combine(SaveFolder, "Resources");
        foreach (string file in Directory.GetFiles(EngineHost.ResourcesPath, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(resources, Path.GetRelativePath(EngineHost.ResourcesPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        DateTime start = Utils.getDateTimeFromTimestamp(Utils.getPlayerTimestamp()).AddDays(-2);
        string swrve = File.ReadAllText(Path.Combine(resources, "SwrveResources.json")).Trim().TrimEnd('}');
        swrve += ", \"DailyRewardsCalendar\": {\"Count\": 1, \"DailyCalendar_0\": \"TestEvent, TEST_EVENT, TEST_TAB, 5, " + start.ToString("dd-MM") + ", TestChest, " + deeplink + ", 1, , 5, " + rows + "\"},"
            + " \"DailyRewardsCalendarConfig\": {\"TestEvent_0\": \"Coins, COINS, 100, #FFD700FF, 10\", \"TestEvent_1\": \"Coins, COINS, 150, #FFD700FF, 10\","
            + " \"TestEvent_2\": \"Gems, GEMS, 7, #3FA9F5FF, 10\", \"TestEvent_3\": \"Coins, COINS, 300, #FFD700FF, 10\", \"TestEvent_4\": \"Gems, GEMS, 9, #3FA9F5FF, 10\"}}";
        File.WriteAllText(Path.Combine(resources, "SwrveResources.json"), swrve);
        EngineHost.ResourcesPath = resources;
    }

    // A new player opens the daily rewards, claims day 1's 100 coins (no ad to double it), and day 2 waits.
    [Fact]
    public void DailyReward_Claim_GivesCoinsAndMovesToTomorrow()
    {
        TestScene.OpenMainMenu();
        DailyRewardPanel panel = OpenPanel("DailyRewardsButton", "DailyRewardsPanel");
        Assert.Equal(7, panel.rewardsPanels.childCount);
        Assert.Equal("TODAY_REWARD", panel.rewardClaimTile.ribbonText.text);
        Assert.False(panel.rewardClaimTile.rewardedVideoButton.activeSelf);

        Tap(panel, "ClaimButton");

        Assert.Equal(100, GameData.Instance.getCoins());
        Assert.Equal(0, GameData.Instance.GetLastDailyReward());
        Assert.Equal("TOMORROW_REWARD", panel.rewardClaimTile.ribbonText.text);
        Assert.False(panel.rewardClaimTile.claimPanel.activeSelf);
    }

    // The calendar opens on today (day 3), its frame on that day alone; today is claimed, then the missed day 1,
    // tapped (the frame moves to it), is bought back with gems.
    [Fact]
    public void Calendar_ClaimToday_ThenBuyBackMissedDay()
    {
        CalendarStartedTwoDaysAgo();
        TestScene.OpenMainMenu();
        DailyRewardPanel panel = OpenPanel("EventRewardsButton", "EventRewardsPanel");
        Assert.Equal("TODAY_REWARD", panel.rewardClaimTile.ribbonText.text);
        Func<int, bool> focused = day => panel.rewardsPanels.GetChild(day).GetComponent<DailyRewardTile>().focusPanel.activeSelf;
        Assert.Equal(new[] { false, false, true, false, false }, new[] { focused(0), focused(1), focused(2), focused(3), focused(4) });

        Tap(panel, "ClaimButton");
        Assert.Equal(7, GameData.Instance.getGems());
        Assert.True(GameData.Instance.IsCalendarCollected("2"));

        GameData.Instance.addGems(5, "test", false);
        panel.rewardsPanels.GetChild(0).GetComponent<Button>().onClick.Invoke();
        Assert.True(focused(0));
        Assert.False(focused(3));
        Assert.Equal("MISSED_REWARD", panel.rewardClaimTile.ribbonText.text);
        Assert.Equal("10", panel.rewardClaimTile.gemsAmount.text);
        Tap(panel, "ClaimButton");

        Assert.Equal(2, GameData.Instance.getGems());
        Assert.Equal(100, GameData.Instance.getCoins());
        Assert.True(GameData.Instance.IsCalendarCollected("0"));
        Assert.Contains("event dailyLogin.dailyCalendarMiss {day=0, calendar=TestEvent}", SWRVE.SentItems);
    }

    // A calendar that gives 0 rows lays its days out in the rows its columns need: five days at five a row fill
    // the panel's height with one row.
    [Fact]
    public void Calendar_WithoutRows_FillsTheRowsItsColumnsNeed()
    {
        CalendarStartedTwoDaysAgo(rows: "0");
        TestScene.OpenMainMenu();
        DailyRewardPanel panel = OpenPanel("EventRewardsButton", "EventRewardsPanel");
        GridLayoutGroup grid = panel.rewardsPanels.GetComponent<GridLayoutGroup>();
        Assert.Equal(((RectTransform)panel.rewardsPanels).rect.height - grid.spacing.y, grid.cellSize.y);
    }

    // The main menu opens the popup of a new calendar; OK saves it as seen, closes and opens the calendar by its
    // deeplink. The menu loaded again does not open it again.
    [Fact]
    public void CalendarPopup_Ok_SavesSeenAndOpensCalendar()
    {
        CalendarStartedTwoDaysAgo();
        TestScene.OpenMainMenu();
        GameObject popup = Under(GameObject.Find("DailyRewardsCanvas").transform, "DailyCalendarPopup");
        Assert.True(popup.activeSelf);
        DailyCalendarPopupUIHandler handler = popup.GetComponent<DailyCalendarPopupUIHandler>();
        Assert.Equal("CALENDAR_REWARDS_EVENT_POPUP_TITLE", handler.titleText.text);
        Assert.False(handler.loadingIndicator.activeSelf);

        Tap(popup.transform, "OkButton");
        TestScene.Run(0.1f);

        Assert.True(popup == null);
        Assert.Equal("TestEvent", GameData.Instance.getLastSawCalendarPopup());
        Assert.True(GameObject.Find("EventRewardsPanel").activeSelf);
        TransitionManager.Instance.transitionTo("MainMenu");
        TestScene.Run(0.1f);
        Assert.False(Under(GameObject.Find("DailyRewardsCanvas").transform, "DailyCalendarPopup").activeSelf);
    }

    // The next day turns active after the player's midnight, or 24 h after the last collect; not before.
    [Fact]
    public void DailyReward_NextDay_ActiveOnlyAfterDayChange()
    {
        TestScene.OpenMainMenu();
        OpenPanel("DailyRewardsButton", "DailyRewardsPanel");
        GameData.Instance.CollectDailyReward();
        Assert.Equal(DailyRewardState.COLLECTED, DailyReward.GetDailyRewardStatus(0));
        Assert.Equal(DailyRewardState.TO_COLLECT, DailyReward.GetDailyRewardStatus(1));

        Data.lastDailyRewardTimestamp -= 86400;
        Assert.Equal(DailyRewardState.ACTIVE, DailyReward.GetDailyRewardStatus(1));
        Assert.Equal(DailyRewardState.TO_COLLECT, DailyReward.GetDailyRewardStatus(2));
    }

    // A test's own ad doubles the day's coins; the chest series goes on for a collect the next day and starts
    // again after a missed day.
    [Fact]
    public void DailyReward_VideoDoubles_ChestSeriesBreaksOnMissedDay()
    {
        TestScene.OpenMainMenu();
        AdvertisementManager.Instance.TestOnlyLoadRewardedVideo();
        DailyRewardPanel panel = OpenPanel("DailyRewardsButton", "DailyRewardsPanel");
        Assert.True(panel.rewardClaimTile.rewardedVideoButton.activeSelf);
        Tap(panel, "VideoButton");
        Assert.Equal(200, GameData.Instance.getCoins());

        Data.lastDailyRewardTimestamp -= 86400;
        GameData.Instance.CollectDailyReward();
        Assert.Equal(2, GameData.Instance.GetDailyChestCount());
        Data.lastDailyRewardTimestamp -= 3 * 86400;
        GameData.Instance.CollectDailyReward();
        Assert.Equal(1, GameData.Instance.GetDailyChestCount());
    }

    // A skill day grants the cards and reveals the skill from a chest; Continue marks the skill owned. After the
    // list's last day it starts again on generic rewards.
    [Fact]
    public void DailyReward_SkillDayRevealsCard_ListEndStartsAgainGeneric()
    {
        TestScene.OpenMainMenu();
        Data.lastDailyReward = 2;
        DailyRewardPanel panel = OpenPanel("DailyRewardsButton", "DailyRewardsPanel");
        Tap(panel, "ClaimButton");
        Assert.Equal(5, GameData.Instance.getTokenCount("GEAR_GRENADE"));
        RewardPanelHandler reveal = GameObject.Find("RewardPanel").GetComponent<RewardPanelHandler>();
        TestScene.Run(0.5f);
        reveal.TapToOpenButton.GetComponent<Button>().onClick.Invoke();
        TestScene.Run(2f);
        Assert.Equal(GameData.Instance.getSkills().SkillsDictionary["GEAR_GRENADE"].GetName(), reveal.RewardHeaderText.text);
        Assert.True(reveal.ContinueButton.activeSelf);
        reveal.ContinueButton.GetComponent<Button>().onClick.Invoke();
        Assert.True(GameData.Instance.isSkillBought("GEAR_GRENADE"));
        Assert.False(reveal.gameObject.activeSelf);

        Data.lastDailyReward = 5;
        Data.lastDailyRewardTimestamp -= 86400;
        GameData.Instance.CollectDailyReward();
        Assert.Equal(-1, GameData.Instance.GetLastDailyReward());
        Assert.Equal(1, GameData.Instance.GetLastDailyRewardEndedTimes());
        Data.lastDailyReward = 2;
        panel.rewardsPanels.GetChild(3).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("+500", panel.rewardClaimTile.amountText.text);
    }

    // A list that grew while the panel was closed gets one tile per new day, no second tile of the last.
    [Fact]
    public void DailyRewardPanel_ListGrows_OneTilePerDay()
    {
        TestScene.OpenMainMenu();
        DailyRewardPanel panel = OpenPanel("DailyRewardsButton", "DailyRewardsPanel");
        panel.gameObject.SetActive(false);
        List<DailyReward> list = GameData.Instance.dailyRewardsDatabase.dailyRewardsList;
        list.Add(DailyReward.Deserialize(new[] { "Coins", "COINS", "900", "#FFD700FF" }, 7, GameData.Instance.dailyRewardsDatabase.GetDailyRewardTypeDict()));

        panel = OpenPanel("DailyRewardsButton", "DailyRewardsPanel");

        Assert.Equal(8, panel.rewardsPanels.childCount);
    }

    // An empty banner field leaves the per-row and rows fields in their places; a 9-field calendar with a
    // banner parses.
    [Fact]
    public void Calendar_BannerField_KeepsLaterFieldsInPlace()
    {
        TestScene.OpenMainMenu();
        Dictionary<string, DailyRewardType> types = GameData.Instance.dailyRewardsDatabase.GetDailyRewardTypeDict();
        DailyRewardCalendar calendar = DailyRewardCalendar.Deserialize(new[] { "C", "L", "T", "1", "01-03", "Chest", "", "0", "", "5", "2" }, types);
        Assert.Equal(5, calendar.inRow);
        Assert.Equal(2, calendar.rows);
        Assert.Equal(4, DailyRewardCalendar.Deserialize(new[] { "C", "L", "T", "1", "01-03", "Chest", "", "0", "4" }, types).banerid);
    }

    // A long-format day with an unreadable cost costs 30 gems to buy back, not nothing.
    [Fact]
    public void DailyReward_LongFormatBadCost_Costs30()
    {
        TestScene.OpenMainMenu();
        Dictionary<string, DailyRewardType> types = GameData.Instance.dailyRewardsDatabase.GetDailyRewardTypeDict();
        DailyReward day = DailyReward.Deserialize(new[] { "Coins", "COINS", "10", "#FFD700FF", "Gems", "GEMS", "2", "#3FA9F5FF", "x" }, 0, types);
        Assert.Equal(30, day.calendarCost);
    }
}
