/*
 * Shows one day of either the regular daily reward track or an event calendar as a UI tile.
 * SetReward stores the reward and the calendar flag, then Refresh asks the reward for its state
 * and lets ProcessRewardState set the marks and the panel colour. Refresh then decides whether to
 * reveal the icon and amount, and which of the reward's two variants to show, chosen by the bool
 * passed to GetReward, GetRewardType and GetRewardAmount. Selected and Select read dailyReward, so
 * SetReward must run before either is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardTile : MonoBehaviour
{
	/// <summary>
	/// Indexed by (int)currentState in ProcessRewardState, so it needs one colour per
	/// DailyRewardState value, in enum order.
	/// </summary>
	public Color[] stateColors;
	public GameObject checkmark;
	public GameObject questionmark;
	public GameObject failmark;

	public Image rewardImage;
	public Text dayText;
	public Text amountText;
	public GameObject focusPanel;
	public Image colorPanel;
	
	public GameObject holderPanel;
	
	private DailyReward dailyReward;
	private bool isCalendar = false;
	private DailyRewardState currentState;

	public DailyRewardPanel dailyRewardPanel;

	public void SetReward(DailyReward InReward,bool InIsEventReward)
	{
		isCalendar = InIsEventReward;
		dailyReward = InReward;
		Refresh();
	}
	
	/// <summary>
	/// When forced to collected, only the marks and the panel colour are updated and the method
	/// returns early, so the icon, texts and amount keep their previous values.
	/// </summary>
	public void Refresh(bool inForceCollected = false)
	{
		if (inForceCollected == false)
		{
			currentState = dailyReward.GetDailyRewardStatus(isCalendar);
		}
		else
		{
			currentState = DailyRewardState.COLLECTED;
			ProcessRewardState();
			return;
		}
		
		ProcessRewardState();
		
		bool showReward = true;
		if (isCalendar)
		{
			rewardImage.gameObject.SetActive(true);
			DailyRewardCalendar calendarData = GameData.Instance.dailyRewardsDatabase.GetCurrentCalendar();
			if (calendarData != null)
			{
				dayText.text = DailyRewards.GetCalendarDate(calendarData.startTime, dailyReward.day);
			}

			int currentCalendarDate = DailyRewards.GetCurrentCalendarDate();
			
			// -1 means there is no active calendar, or the calendar's start time has not been
			// reached yet.
			if (currentCalendarDate == -1)
			{
				showReward = false;
			}
			else if (currentCalendarDate < dailyReward.day && dailyReward.day != calendarData.dailyRewardsList.Count - 1)
			{
				// Future days stay hidden, except the calendar's last entry. The next day is
				// revealed only once the current day has been collected. Example: with calendar
				// date 3, day 5 is hidden, and day 4 is shown only if day 3 is collected.
				if (currentCalendarDate < dailyReward.day - 1 || (currentCalendarDate == dailyReward.day - 1 && GameData.Instance.IsCalendarCollected((dailyReward.day - 1).ToString()) == false))
				{
					showReward = false;
				}
			}
			else if (currentState == DailyRewardState.COLLECTED)
			{
				rewardImage.gameObject.SetActive(false);
				showReward = false;
			}
		}
		else
		{
			dayText.text = Localizer.text("DAY") + " " + (dailyReward.day + 1);
		}

		// Selects which reward variant the tile displays. False is the primary reward and true is
		// the alternative one.
		bool unlocked = false;
		//In case the reward it's shown means it hasn't been collected, so check if the skill is unlocked, and if this is the case, show the other reward
		if (isCalendar && dailyReward.GetRewardAmount(false) == 0)
		{
			unlocked = dailyReward.GetRewardType(false).IsSkillUnlocked(dailyReward.GetReward(false));
		}
		else if (isCalendar == false)
		{
			// On the regular track, the alternative variant is shown once the track has been
			// completed at least once.
			unlocked = GameData.Instance.GetLastDailyRewardEndedTimes() > 0;
		}

		// If the primary reward can give no more tokens, fall back to the alternative variant.
		if (unlocked == false && dailyReward.GetRewardType(false).CanGetTokens(dailyReward.GetReward(false)) == false)
		{
			unlocked = true;
		}

		if (showReward)
		{
			rewardImage.sprite = dailyReward.GetRewardType(unlocked).GetIcon(dailyReward.GetReward(unlocked));
			amountText.gameObject.SetActive(true);
		}
		else
		{
			amountText.gameObject.SetActive(false);
			rewardImage.gameObject.SetActive(false);
			if(currentState == DailyRewardState.TO_COLLECT)
			{
				questionmark.SetActive(true);
			}
		}

		// An amount of zero shows the unlock label instead of a "+N" count.
		if(dailyReward.GetRewardAmount(unlocked) == 0)
		{
			amountText.text = Localizer.text("BUTTON_UNLOCK");
		}
		else
		{
			amountText.text = "+" + dailyReward.GetRewardAmount(unlocked);
		}
		Color time = dailyReward.GetRewardType(unlocked).GetColor();
		// A type colour with zero alpha means no tint. The base GetColor returns a default Color,
		// whose alpha is zero.
		if (showReward && time.a != 0) 
		{
			rewardImage.color = time;
		}
		else
		{
			rewardImage.color = Color.white;
		}
		// Rewards still to collect, or missed, override the state colour with the reward's own
		// colour when that colour has nonzero alpha. They also dim the icon to 35% alpha, but only
		// on regular-track tiles.
		if (currentState == DailyRewardState.TO_COLLECT || currentState == DailyRewardState.MISSED)
		{
			if (dailyReward.GetRewardColor(unlocked).a != 0)
			{
				colorPanel.color = dailyReward.GetRewardColor(unlocked);
			}
			
			Color color = rewardImage.color;
			color.a = 0.35f;
			if (isCalendar == false)
			{
				rewardImage.color = color;
			}
		}
	}
	
	/// <summary>
	/// All three marks are cleared first so that repeated refreshes leave no stale mark. TO_COLLECT
	/// and ACTIVE show no mark, although Refresh may enable the question mark afterwards.
	/// </summary>
	private void ProcessRewardState()
	{
		colorPanel.color = stateColors[(int)currentState];
		checkmark.SetActive(false);
		questionmark.SetActive(false);
		failmark.SetActive(false);
		
		switch (currentState)
		{
			case DailyRewardState.TO_COLLECT:
				break;
			case DailyRewardState.ACTIVE:
				break;
			case DailyRewardState.COLLECTED:
				checkmark.SetActive(true);
				break;
			case DailyRewardState.MISSED:
				failmark.SetActive(true);
				break;
		}
	}
	
	/// <summary>
	/// Refresh runs again after the focus panel changes, so the tile's content is rebuilt on every
	/// selection change.
	/// </summary>
	public void Selected(bool isSelected)
	{
		focusPanel.SetActive(isSelected);
		Refresh();
	}

	public void Select()
	{
		dailyRewardPanel.SelectDay(dailyReward.day);
	}
}
