/// <summary>
/// An event calendar of daily tasks: its name, localization key prefix, the deeplink its
/// announcement popup opens, and the window (Unix seconds) in which it is shown.
/// </summary>
[System.Serializable]
public class DailyTaskCalendar
{
    public string calendarName;
    public string lockitName;
    public string popupDeeplink;
    public long showTime;
    public long endTime;
}
