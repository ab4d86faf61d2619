using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily task calendars. A task calendar being shown takes priority over a reward calendar in
/// the calendar announcement popup.
/// </summary>
public class DailyTasks : ScriptableObject
{
    public List<DailyTaskCalendar> dailyCalendarList = new List<DailyTaskCalendar>();

    /// <summary>
    /// The first calendar, in list order, whose show-to-end window includes the player's time
    /// (both ends inclusive); null when none does.
    /// </summary>
    public DailyTaskCalendar GetCurrentCalendar()
    {
        long playerTimestamp = Utils.getPlayerTimestamp();
        return dailyCalendarList.Find(c => c.showTime <= playerTimestamp && c.endTime >= playerTimestamp);
    }
}
