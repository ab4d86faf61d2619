/*
 * Holds the reward configuration: the daily track, the chest rewards, the event calendars and the
 * reward types. UpdateVariables replaces these from SWRVE resource attributes, reading one string
 * array per entry and handing it to each class's Deserialize. Reward types are looked up by ID
 * through a dictionary that is built lazily. GetCurrentCalendar picks the calendar visible at the
 * player's time, and GetCurrentCalendarDate turns the time elapsed since its start into a
 * whole-day index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "DailyReward", menuName = "Config/DailyReward")]
public class DailyRewards : ScriptableObject
{
    public List<DailyReward> dailyRewardsList = null;
    public DailyRewardType[] dailyRewardsTypesList = null;

    private Dictionary<string, DailyRewardType> dailyRewardsTypesDict = null;
    public List<DailyRewardChest> chestRewardsList;
    public List<TokenCurrencyChest> chests;
    public List<DailyRewardCalendar> dailyCalendarList = null;
    private Dictionary<string,DailyRewardCalendar> dailyCalendarDict = null;
    /// <summary>
    /// The constructor does not create dailyCalendarList, so GetCurrentCalendar depends on a
    /// serialized list or on UpdateVariables having loaded calendars.
    /// </summary>
    public DailyRewards()
    {
        this.dailyRewardsList = new List<DailyReward>();
        this.dailyRewardsTypesDict = new Dictionary<string, DailyRewardType>();
        this.chestRewardsList = new List<DailyRewardChest>();
    }
    
    /// <summary>
    /// Adds whole days of 86400 seconds to the start timestamp. The result is "day.month" without
    /// zero padding. Example: a start of 1 March with day 4 gives "5.3".
    /// </summary>
    public static string GetCalendarDate(long inStartTime, int InDay)
    {
        DateTime dt = Utils.getDateTimeFromTimestamp(inStartTime + (InDay * 86400));
		
        return dt.Day + "." + dt.Month;
    }
    
    public Dictionary<string, DailyRewardType> GetDailyRewardTypeDict()
    {
        // The dictionary is filled only while it is empty, so an empty type list repeats the loop
        // on every call. A duplicate ID makes Dictionary.Add throw ArgumentException.
        if(this.dailyRewardsTypesDict.Count == 0)
        {
            for (int i = 0; i < this.dailyRewardsTypesList.Length; i++)
            {
                this.dailyRewardsTypesDict.Add(this.dailyRewardsTypesList[i].ID,this.dailyRewardsTypesList[i]);
            }
        }
        return this.dailyRewardsTypesDict;
    }

    public void UpdateVariables()
    {
        string[] data;
        DailyReward reward;
        DailyRewardChest chestReward;
        
        // A count of zero, or a missing count, keeps the existing list untouched.
        int countDailyRewards = SWRVE.GetResourceAttribute<int>("DailyRewards", "Count",0);
        if (countDailyRewards > 0)
        {
            dailyRewardsList = new List<DailyReward>();
            for (int i = 0; i < countDailyRewards; i++)
            {
                data = SWRVE.GetResourceAttributeArray<String>("DailyRewards", "DailyReward_" + i,new string[0]);
				
                // The position passed is the list's current count, not i. Entries that fail to
                // deserialize are skipped, so later ones keep consecutive positions. Example: if
                // entry 1 returns null, entry 2 receives 1.
                reward = DailyReward.Deserialize(data, dailyRewardsList.Count, GetDailyRewardTypeDict());

                if (reward != null)
                {
                    dailyRewardsList.Add(reward);
                }
            }

            // The type dictionary is reset and rebuilt from dailyRewardsTypesList before GameData
            // validates the rewards. Validation is skipped when no GameData instance exists.
            dailyRewardsTypesDict = new Dictionary<string, DailyRewardType>();

            Dictionary<string,DailyRewardType> temp = this.GetDailyRewardTypeDict();
            if (GameData.Instance)
            {
                GameData.Instance.ValidateDailyRewards();
            }

        }
		
        // Chest rewards follow the same rule: a zero count keeps the current list, and entries
        // that fail to deserialize are dropped.
        int countDailyRewardChests = SWRVE.GetResourceAttribute<int>("DailyRewards","ChestCount",0);
		
        if (countDailyRewardChests > 0)
        {
            this.chestRewardsList = new List<DailyRewardChest>();
            for (int i = 0; i < countDailyRewardChests; i++)
            {
                data = SWRVE.GetResourceAttributeArray<String>("DailyRewards", "ChestReward_" + i,new string[0]);
				
                chestReward = DailyRewardChest.Deserialize(data);

                if (chestReward != null)
                {
                    this.chestRewardsList.Add(chestReward);
                }
            }
        }

        int countDailyRewardCalendars = SWRVE.GetResourceAttribute<int>("DailyRewardsCalendar", "Count",0);
        if (countDailyRewardCalendars > 0)
        {
            dailyCalendarList = new List<DailyRewardCalendar>();
            // Calendars are also indexed by calendarName, so two calendars with the same name make
            // Dictionary.Add throw.
            dailyCalendarDict = new Dictionary<string, DailyRewardCalendar>();

            for (int i = 0; i < countDailyRewardCalendars; i++)
            {
                data = SWRVE.GetResourceAttributeArray<String>("DailyRewardsCalendar", "DailyCalendar_" + i,new string[0]);
				
                DailyRewardCalendar calendar = DailyRewardCalendar.Deserialize(data, GetDailyRewardTypeDict());

                if (calendar != null)
                {
                    dailyCalendarList.Add(calendar);
                    dailyCalendarDict.Add(calendar.calendarName, calendar);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first calendar in list order whose showTime through endTime range, both ends
    /// inclusive, contains the player's timestamp. Every call that finds one also records its name
    /// in GameData.
    /// </summary>
    public DailyRewardCalendar GetCurrentCalendar()
    {
        long playerTimestamp = Utils.getPlayerTimestamp();
        
        for (int i = 0; i < dailyCalendarList.Count; i++)
        {
            if (dailyCalendarList[i].showTime <= playerTimestamp && dailyCalendarList[i].endTime >= playerTimestamp)
            {
                GameData.Instance.SetLastCollectedCalendar(dailyCalendarList[i].calendarName);
                return dailyCalendarList[i];
            }
        }

        return null;
    }

    public static int GetCurrentCalendarDate()
    {
        DailyRewards dailyRewardsDatabase = GameData.Instance.dailyRewardsDatabase;
        
        DailyRewardCalendar activeCalendar = dailyRewardsDatabase.GetCurrentCalendar();
        
        if (activeCalendar == null)
        {
            return -1;
        }
        else
        {
            // A calendar can already be shown before its startTime, and in that case the date is
            // still -1. After the start, elapsed days are truncated: 36 hours gives 1.
            if (Utils.getPlayerTimestamp() >= activeCalendar.startTime)
            {
                return (int)TimeSpan.FromSeconds(Utils.getPlayerTimestamp() - activeCalendar.startTime).TotalDays;
            }
            else
            {
				return -1;
			} 
        }
    }
}
