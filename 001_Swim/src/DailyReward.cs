/*
 * Holds one day's reward with a primary form and a generic alternative, parsed from a string
 * array, and works out whether that day is collected, active, waiting or missed. Each Get accessor
 * returns the generic field when forceGeneric is true, else the primary one. Deserialize fills the
 * primary fields from the first four entries and copies them into the generic fields. When there
 * are eight or more entries, it replaces the generic fields from entries four to seven. The status
 * methods read saved progress and the player timestamp from GameData and Utils, and compare
 * whole-day numbers taken by truncating TimeSpan.TotalDays.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DailyReward {

    /// <summary>
    /// Zero-based position of the reward. Calendar parsing passes the count of rewards already
    /// kept, so this matches the list index even when earlier entries were dropped.
    /// </summary>
    public int day;

    public DailyRewardType rewardType;
    public string reward;
    public int rewardAmount;
    public Color rewardColor;

    /// <summary>
    /// The generic fields start as a copy of the primary reward and change only when the long
    /// eight-entry format parses fully.
    /// </summary>
    public DailyRewardType genericRewardType;
    public string genericReward;
    public int genericRewardAmount;
    public Color genericRewardColor;
    /// <summary>
    /// Gem price to claim a missed calendar day. It stays 10 when no cost entry is given. In the
    /// short format, a failed parse or a non-positive value becomes 30. In the long format, only a
    /// failed parse becomes 30.
    /// </summary>
    public int calendarCost = 10;

    public string GetReward(bool forceGeneric) {
        if (forceGeneric) {
            return genericReward;
        }
        else {
            return reward;
        }
    }

    public DailyRewardType GetRewardType(bool forceGeneric) {
        if (forceGeneric) {
            return genericRewardType;
        }
        else {
            return rewardType;
        }
    }

    public int GetRewardAmount (bool forceGeneric) {
        if (forceGeneric) {
            return genericRewardAmount;
        }
        else {
            return rewardAmount;
        }
    }


    public Color GetRewardColor (bool forceGeneric) {
        if (forceGeneric) {
            return genericRewardColor;

        }
        else {
            return rewardColor;
        }
    }

    /// <summary>
    /// Returns null when there are fewer than four entries, the type key is unknown, the type
    /// rejects the reward id, or the amount is not an integer. A bad colour only gives new Color(),
    /// with every component zero. Example: four entries with amount "5" and colour "#FF0000" give
    /// amount 5 and red, with the generic fields equal to the primary ones and calendarCost 10.
    /// </summary>
    public static DailyReward Deserialize(string[] swrveData, int inDay, Dictionary<string, DailyRewardType> inRewardsTypes) {

        if (swrveData.Length < 4) {
            return null;
        }

        DailyReward reward = new DailyReward();
        reward.day = inDay;

        if (inRewardsTypes.ContainsKey(swrveData[0])) {
            reward.rewardType = inRewardsTypes[swrveData[0]];
        }
        else {
            return null;
        }

        reward.reward = swrveData[1];
        if (!reward.rewardType.CheckIsValidReward(reward.reward)) {
            Debug.LogWarning("SWRVE NOT VALID DAILY REWARD " + reward.reward + " IN DAY " + inDay + " REWARD TYPE " + swrveData[0]);
            return null;
        }

        if (!int.TryParse(swrveData[2], out reward.rewardAmount)) {
            Debug.LogWarning("SWRVE BAD VALUE DAILY REWARDS FOR rewardAmount IN DAY " + inDay + " REWARD TYPE " + swrveData[0]);
            return null;
        }

        Color rewardColor;
        if (ColorUtility.TryParseHtmlString(swrveData[3], out rewardColor)) {
            reward.rewardColor = rewardColor;
        }
        else {
            reward.rewardColor = new Color();
        }

        reward.genericRewardType = reward.rewardType;
        reward.genericRewardAmount = reward.rewardAmount;
        reward.genericReward = reward.reward;
        reward.genericRewardColor = reward.rewardColor;


        // Five to seven entries: the fifth entry is the calendar cost and the rest are ignored.
        // With exactly four entries, the cost keeps its default.
        if ((swrveData.Length < 8)) {
            if (swrveData.Length > 4) {
                // A failed TryParse writes 0 into calendarCost, so the check below also turns that
                // case into 30.
                if (!int.TryParse(swrveData[4], out reward.calendarCost)) {
                    Debug.LogWarning("SWRVE BAD VALUE DAILY REWARDS FOR calendarCost IN DAY " + inDay + " REWARD TYPE " + swrveData[0]);
                }
                if (reward.calendarCost <= 0) {
                    Debug.LogWarning("SWRVE BAD VALUE DAILY REWARDS FOR calendarCost IN DAY " + inDay + " REWARD TYPE " + swrveData[0]);
                    reward.calendarCost = 30;
                }
            }
            return reward;
        }

        // Eight or more entries describe the generic reward in entries four to seven. Any failure
        // below returns the reward with its generic fields still equal to the primary ones,
        // because the new values are only assigned together after every check passes.
        DailyRewardType genericRewardType;
        if (inRewardsTypes.ContainsKey(swrveData[4])) {
            genericRewardType = inRewardsTypes[swrveData[4]];
        }
        else {
            return reward;
        }

        string genericReward = swrveData[5];
        if (!genericRewardType.CheckIsValidReward(genericReward)) {
            return reward;
        }

        int genericRewardAmount;
        if (!int.TryParse(swrveData[6], out genericRewardAmount)) {
            return reward;
        }

        Color genericRewardColor;
        Color gRewardColor;
        if (ColorUtility.TryParseHtmlString(swrveData[7], out gRewardColor)) {
            genericRewardColor = gRewardColor;
        }
        else {
            genericRewardColor = new Color();
        }

        reward.genericRewardType = genericRewardType;
        reward.genericRewardAmount = genericRewardAmount;
        reward.genericReward = genericReward;
        reward.genericRewardColor = genericRewardColor;

        // Without a ninth entry, the cost stays at its default of 10.
        if (swrveData.Length > 8) {
            // A failed parse falls back to 30, as in the short format.
            if (!int.TryParse(swrveData[8], out reward.calendarCost)) {
                reward.calendarCost = 30;
            }
        }

        return reward;
    }

    /// <summary>
    /// Chooses streak or calendar status for this reward's own day.
    /// </summary>
    public DailyRewardState GetDailyRewardStatus(bool isCalendar) {
        if (!isCalendar) {
            return GetDailyRewardStatus(day);
        }

        return GetCalendarRewardStatus(day);
    }

    /// <summary>
    /// With no calendar, or one whose start is still ahead, every day reports TO_COLLECT. Otherwise
    /// a collected flag wins, and then today's day number is compared with that of startTime +
    /// InDay days. Example: start at midnight, InDay 2, now 50 hours later: both fall on start day
    /// + 2, so the day is ACTIVE; at 80 hours it is MISSED.
    /// </summary>
    public static DailyRewardState GetCalendarRewardStatus(int InDay) {
        DailyRewardCalendar calendar = GameData.Instance.dailyRewardsDatabase.GetCurrentCalendar();
        if (calendar == null || calendar.startTime > Utils.getPlayerTimestamp()) {
            return DailyRewardState.TO_COLLECT;        
        }

        System.TimeSpan currentLocalTime = System.TimeSpan.FromSeconds(Utils.getPlayerTimestamp());

        System.TimeSpan rewardLocalTime = System.TimeSpan.FromSeconds(calendar.startTime + InDay * 86400);

        if (GameData.Instance.IsCalendarCollected(InDay.ToString())) {
            return DailyRewardState.COLLECTED;            
        }
        else if ((long)currentLocalTime.TotalDays == (long)rewardLocalTime.TotalDays) {
            return DailyRewardState.ACTIVE;
        }
        else if (currentLocalTime.TotalDays < rewardLocalTime.TotalDays) {
            return DailyRewardState.TO_COLLECT;
        }
        else {
            return DailyRewardState.MISSED;
        }
    }

    /// <summary>
    /// Streak status. Days up to the last collected index are COLLECTED. The next day is ACTIVE
    /// once 24 hours have passed since the last collect, or, within those 24 hours, once the day
    /// number has changed. Every later day is TO_COLLECT. Example: collected at 23:00 and now 01:00
    /// the next day, 2 hours apart but on different day numbers, gives ACTIVE.
    /// </summary>
    public static DailyRewardState GetDailyRewardStatus(int InDay) {
        if (GameData.Instance.GetLastDailyReward() >= InDay) {
            return DailyRewardState.COLLECTED;
        }

        // The stored last-collect time is shifted by the player time difference so that it is on
        // the same scale as Utils.getPlayerTimestamp.
        long lastCollectTimestamp = GameData.Instance.GetLastDailyRewardTimestap() - GameData.Instance.GetPlayerTimeDiff();

        if ((GameData.Instance.GetLastDailyReward() + 1 == InDay) && (Utils.getPlayerTimestamp() - lastCollectTimestamp < 86400L)) {

            // A last-collect time ahead of the current timestamp keeps the next day waiting.
            if ((Utils.getPlayerTimestamp() - lastCollectTimestamp) < 0) {
                return DailyRewardState.TO_COLLECT;
            }

            System.TimeSpan currentLocalTime = System.TimeSpan.FromSeconds(Utils.getPlayerTimestamp());
            System.TimeSpan lastLocalCollectedTime = System.TimeSpan.FromSeconds(lastCollectTimestamp);

            if ((long)currentLocalTime.TotalDays > (long)lastLocalCollectedTime.TotalDays) {
                return DailyRewardState.ACTIVE;
            }
            else {
                return DailyRewardState.TO_COLLECT;
            }

        }
        else {
            if (InDay == (GameData.Instance.GetLastDailyReward() + 1)) {
                return DailyRewardState.ACTIVE;
            }
            return DailyRewardState.TO_COLLECT;
        }
    }
}
