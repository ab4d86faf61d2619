/*
 * Drives the large tile that shows the selected day's reward and its claim controls, for either
 * the streak list or the current calendar. SetReward picks the reward, decides whether to show its
 * generic form, and sets panels and ribbon text by status. SetRewardData then fills in the amount,
 * the icon or a 3D skill preview. ClaimReward and ShowVideo pass the reward to its type's Collect
 * with multiplier 1 or 2. The type's OnCollected callback then records the collection in GameData
 * through RewardGiven.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardClaimTile : MonoBehaviour {
    public bool isCalendar;
    public DailyRewards dailyRewardsDatabase;

    public Text ribbonText;

    public GameObject focusObject;
    public Text amountText;
    public Image rewardImage;
    public RawImage rewardRawImage;
    public GameObject claimPanel;
    public GameObject nextRewardPanel;
    public Text nextRewardText;
    public GameObject rewardedVideoButton;
    public GameObject gemsGO;
    public Text gemsAmount;

    public DailyRewardContent rewardPanel;

    public Skills3DPreviewManager Skills3dManager;

    private DailyReward selectedReward = null;
    private DailyRewardState currentStatus;
    private bool isPress;

    /// <summary>
    /// Set by GetReward in calendar mode only. It is read later for the date text, the icon rules
    /// and the missed-day event.
    /// </summary>
    private DailyRewardCalendar calendar;

    public Sprite questionMark;
    public Sprite checkMark;

    /// <summary>
    /// Chooses between the primary and generic reward fields for every display and collect call on
    /// this tile.
    /// </summary>
    private bool forceGeneric = false;

    private void OnDisable() {
        if (Skills3dManager) {
            Skills3dManager.gameObject.SetActive(false);
        }
    }

    public void SetIsCalendar(bool inIsCalendar) {
        isCalendar = inIsCalendar;
        RefreshReward();
    }

    /// <summary>
    /// Indexes the list directly, so inDay must lie inside it.
    /// </summary>
    private DailyReward GetReward(int inDay) {
        if (!isCalendar) {
            return dailyRewardsDatabase.dailyRewardsList[inDay];
        }

        calendar = dailyRewardsDatabase.GetCurrentCalendar();

        if (calendar == null) {
            return null;
        }
        return calendar.dailyRewardsList[inDay];
    }

    public void SetReward(int inDay) {
        selectedReward = GetReward(inDay);
        if (selectedReward == null) {
            return;
        }

        currentStatus = selectedReward.GetDailyRewardStatus(isCalendar);
        forceGeneric = false;
        // In calendar mode, an amount of zero marks an unlock reward, and once that skill is
        // already unlocked the generic reward is shown. In streak mode, the generic reward is used
        // once GetLastDailyRewardEndedTimes is above zero.
        if (isCalendar && selectedReward.GetRewardAmount(false) == 0) {
            forceGeneric = selectedReward.GetRewardType(false).IsSkillUnlocked(selectedReward.GetReward(false));
        }
        else if (!isCalendar) {
            forceGeneric = GameData.Instance.GetLastDailyRewardEndedTimes() > 0;
        }

        // A primary reward whose type reports that it cannot give tokens also switches to the
        // generic form.
        if (!forceGeneric && !selectedReward.GetRewardType(false).CanGetTokens(selectedReward.GetReward(false))) {
            forceGeneric = true;
        }


        if (currentStatus == DailyRewardState.ACTIVE) {
            gemsGO.SetActive(false);
            focusObject.SetActive(true);
            nextRewardPanel.SetActive(false);
            claimPanel.SetActive(true);
            // The double-reward video is offered only when an ad is ready and the shown amount is
            // above zero.
            rewardedVideoButton.SetActive(AdvertisementManager.Instance.HasRewardedVideo() && selectedReward.GetRewardAmount(forceGeneric) > 0);
            ribbonText.text = Localizer.text("TODAY_REWARD");
        }
        else if (currentStatus == DailyRewardState.MISSED) {
            focusObject.SetActive(true);
            nextRewardPanel.SetActive(false);
            claimPanel.SetActive(true);
            rewardedVideoButton.SetActive(false);
            ribbonText.text = Localizer.text("MISSED_REWARD");
            gemsGO.SetActive(true);
            // A missed day can be bought back; the gem price is shown on the claim panel.
            gemsAmount.text = selectedReward.calendarCost.ToString();
        }
        else {
            // Collected and future days show a date or a day number and hide the claim panel.
            // Streak day numbers are shown one-based.
            string rewardDate = string.Empty;
            if (isCalendar && calendar != null) {
                rewardDate = DailyRewards.GetCalendarDate(calendar.startTime, selectedReward.day);
                ribbonText.text = rewardDate + " " + Localizer.text("REWARD");
            }
            else {
                ribbonText.text = string.Format(Localizer.text("DAILY_LOGIN_FUTURE_REWARD"), selectedReward.day + 1);
            }

            focusObject.SetActive(false);
            if (isCalendar) {
                if (currentStatus == DailyRewardState.COLLECTED) {
                    nextRewardText.text = Localizer.text("REWARD_CLAIMED");
                }
                else {
                    nextRewardText.text = string.Format(Localizer.text("CLAIM_REWARD_AT"), rewardDate);
                }
            }
            else {
                nextRewardText.text = Localizer.text("NEXT_REWARD_AFTER_MIDNIGHT");
            }

            nextRewardPanel.SetActive(true);
            claimPanel.SetActive(false);
        }

        // In streak mode, the day right after the last collected one that is still waiting is
        // labelled as tomorrow's reward.
        if (!isCalendar && GameData.Instance.GetLastDailyReward() + 1 == inDay && currentStatus == DailyRewardState.TO_COLLECT) {
            ribbonText.text = Localizer.text("TOMORROW_REWARD");
        }

        SetRewardData(selectedReward);
    }

    /// <summary>
    /// Calendar mode uses the current calendar day, and falls back to day 0 when
    /// GetCurrentCalendarDate returns -1. Streak mode uses the day after the last collected one.
    /// </summary>
    public void RefreshReward() {
        if (isCalendar) {
            int currentDay = DailyRewards.GetCurrentCalendarDate();
            if (currentDay == -1) {
                currentDay = 0;
            }
            SetReward(currentDay);
        }
        else {
            SetReward(GameData.Instance.GetLastDailyReward() + 1);
        }
    }

    private void SetRewardData(DailyReward reward) {
        // Clearing isPress here re-enables claiming each time a reward is shown.
        isPress = false;
        if (reward.GetRewardAmount(forceGeneric) == 0) {
            amountText.text = Localizer.text("BUTTON_UNLOCK");
        }
        else {
            amountText.text = "+" + reward.GetRewardAmount(forceGeneric);
        }

        bool hasIcon = true;
        // Calendar icons are hidden before the calendar starts, for collected days, and for future
        // days other than the last. The exception is the next day once today is collected.
        // Example: current day 3 collected: day 4 shows its icon, day 5 shows a question mark, and
        // the final day always shows its icon.
        if (isCalendar) {
            int currentDay = DailyRewards.GetCurrentCalendarDate();
            if (currentDay == -1) {
                hasIcon = false;
            }
            else if (currentDay < selectedReward.day) {
                if (selectedReward.day != calendar.dailyRewardsList.Count - 1) {
                    if (currentDay < (selectedReward.day - 1) || (currentDay == (selectedReward.day - 1) && !GameData.Instance.IsCalendarCollected((selectedReward.day - 1).ToString()))) {
                        hasIcon = false;
                    }
                }
            }

            if (currentStatus == DailyRewardState.COLLECTED) {
                hasIcon = false;
            }
        }

        // A skill reward is shown as a live 3D preview rendered into the raw image's
        // RenderTexture. Other rewards use the type's sprite.
        Skill skillReward = reward.GetRewardType(forceGeneric).GetSkill(reward.GetReward(forceGeneric));

        if (hasIcon) {
            amountText.gameObject.SetActive(true);
            if (skillReward == null) {
                rewardImage.sprite = reward.GetRewardType(forceGeneric).GetIcon(reward.GetReward(forceGeneric));
                rewardRawImage.gameObject.SetActive(false);
                rewardImage.gameObject.SetActive(true);
                Skills3dManager.gameObject.SetActive(false);
            }
            else {
                rewardImage.gameObject.SetActive(false);
                rewardRawImage.gameObject.SetActive(true);
                Skills3dManager.gameObject.SetActive(true);
                Skills3dManager.Skills3DPreview.SetSkill(skillReward, true);
                Skills3dManager.myCamera.targetTexture = rewardRawImage.texture as RenderTexture;
                // For a skill unlock with zero amount, the skill name replaces the unlock label.
                if (reward.GetRewardAmount(forceGeneric) == 0) {
                    amountText.text = skillReward.GetName();
                }
            }

        }
        else {
            amountText.gameObject.SetActive(false);
            rewardRawImage.gameObject.SetActive(false);
            rewardImage.gameObject.SetActive(true);
            Skills3dManager.gameObject.SetActive(false);
            if (currentStatus == DailyRewardState.COLLECTED) {
                rewardImage.sprite = checkMark;
            }
            else {
                rewardImage.sprite = questionMark;
            }
        }

        Color backColor = reward.GetRewardType(forceGeneric).GetColor();
        // The type colour tints only a real icon with nonzero alpha. Placeholders and transparent
        // colours leave the image white.
        if (hasIcon && backColor.a != 0) {
            rewardImage.color = backColor;
        }
        else {
            rewardImage.color = Color.white;
        }
    }

    /// <summary>
    /// After a claim, isPress stays set until the next SetReward. A refused gem purchase clears it
    /// at once.
    /// </summary>
    public void ClaimReward() {
        if (isPress) {
            return;
        }
        isPress = true;

        if (currentStatus == DailyRewardState.ACTIVE) {
            CollectReward(1);
        }
        else if (currentStatus == DailyRewardState.MISSED) {
            // A missed day costs calendarCost gems. The analytics event is sent and the gems are
            // spent before the reward is collected.
            if (selectedReward.calendarCost <= GameData.Instance.getGems()) {
                SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
                eventBuilder.AddParam("day", selectedReward.day);
                eventBuilder.AddParam("calendar", calendar.calendarName);
                SWRVE.SendEvent("dailyLogin.dailyCalendarMiss", eventBuilder);
                GameData.Instance.spendGems(selectedReward.calendarCost);
                CollectReward(1);
            }
            else {
                // Passes the shortfall, not the full price.
                GameData.Instance.notEnoughGemsForPurchase(selectedReward.calendarCost - GameData.Instance.getGems());
                isPress = false;
            }
        }
    }

    /// <summary>
    /// Only an active day can be doubled. isPress blocks claims while the ad plays, and the reward
    /// is collected with multiplier 2 only when the ad reports success.
    /// </summary>
    public void ShowVideo() {
        if (currentStatus != DailyRewardState.ACTIVE) {
            return;
        }
        isPress = true;
        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("where", "dailyReward");
        SWRVE.SendEvent("ads.rewardedShow", eventBuilder);
        AdvertisementManager.Instance.ShowRewardedVideo((bool result) => {
            isPress = false;
            SWRVE.EventBuilder eb = new SWRVE.EventBuilder();
            eb.AddParam("where", "dailyReward");
            eb.AddParam("rewarded", result ? 1 : 0);
            SWRVE.SendEvent("ads.rewardedClose", eb);
            if (result) {
                CollectReward(2);
            }
        });
    }

    private void CollectReward(int multiplier) {
        // RewardGiven is subscribed before Collect so that GameData is updated when the type
        // raises OnCollected.
        selectedReward.GetRewardType(forceGeneric).OnCollected += RewardGiven;
        selectedReward.GetRewardType(forceGeneric).Collect(selectedReward.GetReward(forceGeneric), selectedReward.GetRewardAmount(forceGeneric), multiplier, rewardPanel);

    }

    /// <summary>
    /// Marks the calendar day as collected, or advances the streak, in GameData.
    /// </summary>
    private void RewardGiven() {
        if (isCalendar) {
            GameData.Instance.CollectCalendarDailyReward(selectedReward.day);
        }
        else {
            GameData.Instance.CollectDailyReward();
        }
    }
}
