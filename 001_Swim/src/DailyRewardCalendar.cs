/*
 * Builds a calendar from a string array: name fields, a day count, a day-month start date, then
 * chest, deeplink, lead days and optional banner and grid-layout fields. For each requested day it
 * reads that day's entries from the DailyRewardsCalendarConfig resource and parses them with
 * DailyReward.Deserialize, keeping only the rewards that parse. As a result, days, endTime and the
 * chest's collect count follow the kept rewards rather than the requested count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[System.Serializable]
public class DailyRewardCalendar {

    public string calendarName;
    public string lockitName;
    public string tabLockitName;    
    public long showTime;
    public long startTime;
    public long endTime;
    public int days;
    public string popupDeeplink;
    /// <summary>
    /// Stays -1 when the banner field is empty.
    /// </summary>
    public int banerid = -1;
    /// <summary>
    /// Grid columns and rows; DailyRewardPanel sizes its cells from them.
    /// </summary>
    public int inRow = 7;
    public int rows = 5;

    public List<DailyReward> dailyRewardsList;

    public DailyRewardChest chestReward;

    public static DailyRewardCalendar Deserialize(string[] swrveData, Dictionary<string, DailyRewardType> inRewardsTypes) {
        // Nine entries are required. The fields up to the banner id are read without further
        // length checks, and int.Parse throws on a non-number.
        if (swrveData.Length < 9) {
            return null;
        }

        DailyRewardCalendar calendar = new DailyRewardCalendar();

        int index = 0;
        calendar.calendarName = swrveData[index++];
        calendar.lockitName = swrveData[index++];
        calendar.tabLockitName = swrveData[index++];
        int daysCount = int.Parse(swrveData[index++]);

        if (daysCount == 0) {
            return null;
        }
        DateTime calendarStartTime = Utils.getDateTimeFromTimestamp(Utils.getPlayerTimestamp());
        string[] strDate = swrveData[index++].Split('-');
        if (strDate.Length != 2) {
            return null;
        }
        int day = int.Parse(strDate[0]);
        int month = int.Parse(strDate[1]);

        // The start is midnight UTC on the given day and month, in the year of the player's
        // current date.
        DateTime startDate = new System.DateTime(calendarStartTime.Year, month, day, 0, 0, 0, 0, DateTimeKind.Utc);

        // If the calendar would run into the next year and the player's month is before June, the
        // start is moved back a year. Example: start "20-12", 30 days, player in January: the end
        // falls in the next year, so the start becomes the previous December.
        if (startDate.AddSeconds(daysCount * 86400).Year != startDate.Year && calendarStartTime.Month < 6) {
            startDate = startDate.AddYears(-1);
        }

        calendar.dailyRewardsList = new List<DailyReward>();
        for (int i = 0; i < daysCount; i++) {
            string[] rewardInfo = SWRVE.GetResourceAttributeArray<string>("DailyRewardsCalendarConfig", calendar.calendarName + "_" + i, new string[] { });
            // The day index is the number of rewards kept so far, so day numbers stay contiguous
            // when an entry fails to parse.
            DailyReward reward = DailyReward.Deserialize(rewardInfo, calendar.dailyRewardsList.Count, inRewardsTypes);
            if (reward != null) {
                calendar.dailyRewardsList.Add(reward);
            }
        }

        // Seconds since 1970-01-01, the same scale as the player timestamp used by the status
        // checks.
        calendar.startTime = (long)startDate.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;

        calendar.endTime = calendar.startTime + calendar.dailyRewardsList.Count * 86400;
        calendar.days = calendar.dailyRewardsList.Count;

        calendar.chestReward = new DailyRewardChest(swrveData[index++], calendar.days);

        calendar.popupDeeplink = swrveData[index++];

        // showTime comes before the start by the lead-days field, counted in whole days.
        calendar.showTime = calendar.startTime - int.Parse(swrveData[index++]) * 86400;

        // An empty or missing field keeps the default; the index still moves to the next field.
        if (swrveData[index] != string.Empty) {
            calendar.banerid = int.Parse(swrveData[index]);
        }
        index++;

        if (swrveData.Length > index && swrveData[index] != string.Empty) {
            calendar.inRow = int.Parse(swrveData[index]);
        }
        index++;

        if (swrveData.Length > index && swrveData[index] != string.Empty) {
            calendar.rows = int.Parse(swrveData[index++]);
        }


        return calendar;
    }
}
