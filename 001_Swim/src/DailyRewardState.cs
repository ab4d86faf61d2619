/// <summary>
/// State of one day of the daily-login list or of an event calendar. The order is the order of
/// DailyRewardTile.stateColors.
/// </summary>
public enum DailyRewardState
{
    TO_COLLECT,
    ACTIVE,
    COLLECTED,
    MISSED,
}
