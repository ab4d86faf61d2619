/*
 * Shows the grid of daily reward tiles for the streak list or the current calendar, together with
 * the claim tile and the chest tile. OnEnable subscribes to GameData's collected event for its
 * mode and hides the panel when no calendar exists. It creates missing tiles one frame later
 * through GenerateRewards and sizes the grid cells for calendars. Refresh updates the tiles, the
 * title and the selected day, and schedules CalculateRefreshDate again shortly after the next
 * midnight of the player time. SelectDay moves the highlight and tells the claim tile which day to
 * show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardPanel : MonoBehaviour {
    public bool isCalendar;
    public DailyRewardClaimTile rewardClaimTile;
    public DailyRewardChestTile chestPanel;

    public GameObject rewardPrefab;
    public Transform rewardsPanels;
    public DailyRewards dailyRewardsDatabase;

    public Text bottomText;
    public Text topText;

    public GameObject ribbon;


    /// <summary>
    /// Tiles in day order. The list only grows, so its indexes match reward days.
    /// </summary>
    private List<DailyRewardTile> rewardsList;
    /// <summary>
    /// -1 means no tile is highlighted yet.
    /// </summary>
    private int selectedDay = -1;
    /// <summary>
    /// Set by ShowCalendarAnim and cleared only in OnEnable.
    /// </summary>
    private bool isShowCalendarAnim;
    /// <summary>
    /// Next midnight as seconds since 1970.
    /// </summary>
    private long refreshTime;

    private void Awake() {
        if (isCalendar) {
            bottomText.text = Localizer.text("EVENT_DAILY_REWARDS_BOTTOM");
        }
        else {
            bottomText.text = Localizer.text("DAILY_REWARD_BOTTOM_TEXT");
        }

        rewardsList = new List<DailyRewardTile>();
    }

    private void OnDisable() {
        // The null check keeps this handler from using GameData once its instance is gone.
        if (GameData.Instance) {
            if (isCalendar) {
                GameData.Instance.DailyCalendarRewarCollected -= DailyCalendarRewarCollected;
            }
            else {
                GameData.Instance.DailyRewarCollected -= DailyRewarCollected;
            }
        }
    }

    private void OnEnable() {
        if (isCalendar) {
            GameData.Instance.DailyCalendarRewarCollected += DailyCalendarRewarCollected;
        }
        else {
            GameData.Instance.DailyRewarCollected += DailyRewarCollected;
        }

        rewardClaimTile.SetIsCalendar(isCalendar);

        if (!isCalendar) {
            ribbon.SetActive(false);
        }

        // In calendar mode with no current calendar, the panel disables itself before sending any
        // event.
        if (GetRewardsList() == null) {
            gameObject.SetActive(false);
            return;
        }
        else {
            if (isCalendar) {
                SWRVE.SendEvent("menu.enterCalendarDailyRewards");
            }
            else {
                SWRVE.SendEvent("menu.enterDailyRewards");
            }

        }

        // Tiles are created only when the reward list has more entries than existing tiles.
        if (GetRewardsList().Count > rewardsList.Count) {
            StartCoroutine(GenerateRewards());

            if (isCalendar) {
                DailyRewardCalendar calendar = dailyRewardsDatabase.GetCurrentCalendar();
                if (calendar != null) {
                    GridLayoutGroup gridLayout = rewardsPanels.GetComponent<GridLayoutGroup>();
                    if (gridLayout != null) {
                        gridLayout.constraintCount = calendar.inRow;
                        Rect parentRect = ((RectTransform)gridLayout.transform).rect;
                        // Cells fill the parent. Rows come from calendar.rows, or, when rows is
                        // below 1, from ceil(count / columns); for example 30 days at 7 per row
                        // gives 5 rows.
                        gridLayout.cellSize = new Vector2(parentRect.width / gridLayout.constraintCount - gridLayout.spacing.x, parentRect.height / (calendar.rows < 1 ? Mathf.CeilToInt((float)calendar.dailyRewardsList.Count / gridLayout.constraintCount) : calendar.rows) - gridLayout.spacing.y);
                    }
                }
            }
            CalculateRefreshDate();
         }

        Refresh();

        // ShowCalendarAnim leaves its flag set, so on the next enable every tile is forced visible
        // in case that coroutine stopped with some tiles still hidden.
        if (isShowCalendarAnim) {
            isShowCalendarAnim = false;
            for (int i = 0; i < rewardsList.Count; i++) {
                rewardsList[i].gameObject.SetActive(true);
            }
        }
    }
    IEnumerator RefreshDateAfterDelay(float delayTime) {
        // Waits one second past the given delay, then recomputes the next midnight.
        yield return new WaitForSeconds(delayTime + 1);
        CalculateRefreshDate();
    }

    /// <summary>
    /// Example: player time 15:30 on 4 March gives refreshTime at 00:00 on 5 March.
    /// </summary>
    private void CalculateRefreshDate() {
        System.DateTime dateTime = Utils.getDateTimeFromTimestamp(Utils.getPlayerTimestamp());

        dateTime = dateTime.AddDays(1);
        dateTime = new System.DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0, 0, System.DateTimeKind.Utc);
        refreshTime = (long)dateTime.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
    }

    private void Refresh() {
        CalculateRefreshDate();
        for (int i = 0; i < rewardsList.Count; i++) {
            rewardsList[i].Refresh(false);
        }

        // In calendar mode, a calendar that has not started gets a coming-soon title with its
        // first date. The selection moves to the next day when today is collected, and -1 becomes
        // day 0.
        if (isCalendar) {
            int currentCalendarDay = DailyRewards.GetCurrentCalendarDate();
            DailyRewardCalendar calendar = dailyRewardsDatabase.GetCurrentCalendar();
            string calendarName = Localizer.text(calendar.lockitName);
            if (currentCalendarDay == -1) {
                calendarName = string.Format(Localizer.text("EVENT_COMING_SOON"), calendarName, DailyRewards.GetCalendarDate(calendar.startTime, 0));
            }
            topText.text = calendarName;

            if (GameData.Instance.IsCalendarCollected(currentCalendarDay.ToString()) || currentCalendarDay == -1) {
                currentCalendarDay++;
            }
            SelectDay(currentCalendarDay);
        }
        else {
            SelectDay(GameData.Instance.GetLastDailyReward() + 1);
        }

        chestPanel.RefreshStatus();
        // The delay is the number of seconds left until the next midnight.
        StartCoroutine(RefreshDateAfterDelay(refreshTime - Utils.getPlayerTimestamp()));
    }

    private List<DailyReward> GetRewardsList() {
        if (!isCalendar) {
            return dailyRewardsDatabase.dailyRewardsList;
        }
        DailyRewardCalendar calendar = dailyRewardsDatabase.GetCurrentCalendar();
        if (calendar != null) {
            return calendar.dailyRewardsList;
        }
        return null;
    }

    IEnumerator GenerateRewards() {
        // Waits one frame before instantiating the tiles.
        yield return null;
        var currentRewards = GetRewardsList();
        // Starts after the last existing tile, so only the new entries are instantiated.
        for (int i = rewardsList.Count; i < currentRewards.Count; i++) {
            CreateReward(currentRewards[i]);
        }

        Refresh();
    }

    private void CreateReward(DailyReward reward) {
        GameObject go = Instantiate(rewardPrefab, rewardsPanels);
        DailyRewardTile rewardTile = go.GetComponent<DailyRewardTile>();
        rewardTile.dailyRewardPanel = this;
        rewardTile.SetReward(reward, isCalendar);
        Canvas canvas = go.GetComponent<Canvas>();
        canvas.overrideSorting = false;

        rewardsList.Add(rewardTile);
    }

    private void DailyRewarCollected() {
        // When the last collected index is -1, the whole panel refreshes and the tiles replay
        // their drop-in animation. Otherwise only the just-collected tile refreshes, and the
        // selection moves to the following day.
        if (GameData.Instance.GetLastDailyReward() == -1) {
            Refresh();
            StartCoroutine(ShowCalendarAnim());
            return;
        }

        if (GameData.Instance.GetLastDailyReward() >= 0 && rewardsList.Count > GameData.Instance.GetLastDailyReward()) {
            rewardsList[GameData.Instance.GetLastDailyReward()].Refresh(false);
        }

        SelectDay(GameData.Instance.GetLastDailyReward() + 1);
    }


    private void DailyCalendarRewarCollected() {
        DailyRewardCalendar calendar = dailyRewardsDatabase.GetCurrentCalendar();
        if (calendar == null) {
            return;
        }

        int currentCalendarDay = DailyRewards.GetCurrentCalendarDate();
        // After a calendar collect, the selection moves past today once today is marked as
        // collected.
        if (GameData.Instance.IsCalendarCollected(currentCalendarDay.ToString())) {
            currentCalendarDay++;
        }

        SelectDay(currentCalendarDay);
    }

    /// <summary>
    /// Clears the old highlight and wraps an index past the end to 0. It then highlights the new
    /// tile and passes that same index to the claim tile. Example: with 7 tiles, inDay 7 selects
    /// day 0.
    /// </summary>
    public void SelectDay(int inDay) {
        if (selectedDay >= 0) {
            rewardsList[selectedDay].Selected(false);
        }
        selectedDay = inDay;
        if (rewardsList.Count <= selectedDay) {
            selectedDay = 0;
        }

        if (selectedDay >= 0 && rewardsList.Count > 0 ) {
            rewardsList[selectedDay].Selected(true);
        }

        rewardClaimTile.SetReward(selectedDay);
    }

    /// <summary>
    /// Hides every tile. Then, every 0.05 seconds, it raises one holder by 20 units, tweens it back
    /// to its local origin over 0.5 seconds and shows it.
    /// </summary>
    IEnumerator ShowCalendarAnim() {
        isShowCalendarAnim = true;
        for (int i = 0; i < rewardsList.Count; i++) {
            rewardsList[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < rewardsList.Count; i++) {
            rewardsList[i].holderPanel.transform.position += new Vector3(0, 20, 0) ;
            iTween.MoveTo(rewardsList[i].holderPanel.gameObject, iTween.Hash("position", new Vector3(0, 0, 0), "islocal", true, "easetype", iTween.EaseType.easeInOutSine, "time", 0.5f));
            rewardsList[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.05f);
        }
    }
}
