using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bonus chest beside the daily reward grid: how far the player is toward it, as days collected
/// out of the days it needs. The daily list's chest counts days collected in a row; a calendar's
/// chest counts the calendar's collected days.
/// </summary>
public class DailyRewardChestTile : MonoBehaviour
{
    public bool isCalendar;
    public DailyRewards dailyRewardsDatabase;
    public Text progressText;
    public Image progressFill;

    public void RefreshStatus()
    {
        DailyRewardChest chest = null;
        int collected = 0;
        if (isCalendar)
        {
            DailyRewardCalendar calendar = dailyRewardsDatabase.GetCurrentCalendar();
            if (calendar != null)
            {
                chest = calendar.chestReward;
                collected = GameData.Instance.GetCalendarCollectedCount();
            }
        }
        else if (dailyRewardsDatabase.chestRewardsList.Count > 0)
        {
            chest = dailyRewardsDatabase.chestRewardsList[0];
            collected = GameData.Instance.GetDailyChestCount();
        }

        gameObject.SetActive(chest != null && chest.collectTimes > 0);
        if (chest == null || chest.collectTimes <= 0)
        {
            return;
        }
        collected = Mathf.Min(collected, chest.collectTimes);
        progressText.text = collected + "/" + chest.collectTimes;
        progressFill.fillAmount = (float)collected / chest.collectTimes;
    }
}
