/*
 * Pairs a chest reward id with the number of collections it takes, and clears the daily chest
 * series in GameData once the collection rhythm lapses.
 */
using UnityEngine;

[System.Serializable]
public class DailyRewardChest {

    public string rewardID;
    public int collectTimes;

    public DailyRewardChest(string inRewardID, int inCollectTimes) {
        rewardID = inRewardID;
        collectTimes = inCollectTimes;
    }


    /// <summary>
    /// Uses the shifted last-collect time. The series resets after 48 hours, or sooner when today's
    /// day number is past the day after the last collect. Example: collect on day N: day N+1 keeps
    /// the series, and day N+2 resets it.
    /// </summary>
    public static void ValidateChestSeries() {
        if (Utils.getPlayerTimestamp() - (GameData.Instance.GetLastDailyRewardTimestap() - GameData.Instance.GetPlayerTimeDiff()) < 2 * 86400L) {
            System.TimeSpan currentLocalTime = System.TimeSpan.FromSeconds(Utils.getPlayerTimestamp());

            System.TimeSpan lastLocalCollectedTime = System.TimeSpan.FromSeconds(GameData.Instance.GetLastDailyRewardTimestap() - GameData.Instance.GetPlayerTimeDiff() + 86400L);

            if ((long)currentLocalTime.TotalDays > (long)lastLocalCollectedTime.TotalDays) {
                GameData.Instance.ResetDailyChest();
            }
        }
        else {
            GameData.Instance.ResetDailyChest();
        }
    }


    public static DailyRewardChest Deserialize(string[] swrveData) {

        if (swrveData.Length < 2) {
            return null;
        }

        // TryParse always overwrites the 7; a non-number returns null.
        int inTimes = 7;
        if (!int.TryParse(swrveData[1], out inTimes)) {
            return null;
        }
        return new DailyRewardChest(swrveData[0], inTimes);
    }
}
