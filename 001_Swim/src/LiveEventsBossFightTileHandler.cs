/*
 * Boss fight version of a live event tile: it uses the boss fight backgrounds, a level-based title
 * and a reward bar instead of a chest. It also renders the play button differently while
 * requirements are unmet.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventsBossFightTileHandler : LiveEventsTileHandler
{
	protected override void SetUpTileComponents(bool DoNotCheckLiveEventsCompletionStatus = false)
	{
		// The boss fight backgrounds are assigned before the base setup runs. The incoming flag is
		// ignored, and false is always passed on.
		LiveEventsAllBackgroundsHandlerRef = LiveEventsPanelHandlerReference.BossFightsBackgroundsHandler;
		base.SetUpTileComponents(false);
		// The title key is 1-based, so event level 0 gives BOSSFIGHT_TITLE_LEVEL_1.
		TypeTitleText.text = Localizer.text("BOSSFIGHT_TITLE_LEVEL_" + (_liveEvent.eventLevel + 1));
	}

	public override string GetTittle(int eventLevel)
	{
		return Localizer.text("BOSSFIGHT_TITLE_LEVEL_" + (eventLevel + 1));
	}

	/// <summary>
	/// Empty override, so no chest is set up for boss fight tiles.
	/// </summary>
	protected override void SetupChest()
	{
	}

	protected override void SetUpUnlockRequirements()
	{
		base.SetUpUnlockRequirements();
	}

	protected override void UpdatePlayButtonActivityAndTexts(bool isActive)
	{
		// While requirements are unmet, the button is disabled. It shows the second text when
		// there is an entrance fee and the first when the event is free.
		if (!RequirementsWasMet)
		{
			if (_liveEvent.entranceFeeCost > 0)
			{
				PlayButtonTexts[0].gameObject.SetActive(false);
				PlayButtonTexts[1].gameObject.SetActive(true);
			}
			else
			{
				PlayButtonTexts[0].gameObject.SetActive(true);
				PlayButtonTexts[1].gameObject.SetActive(false);
			}
			PlayButtonBackgroundColorImage.color = DisabledButtonBackgroundColor;
			PlayButtonTopColorImage.color = DisabledButtonForegroundColor;
			PlayButtonHandler.interactable = false;
			DisablealbeButtonHandler.SetState(false);
		}
		else
		{
			base.UpdatePlayButtonActivityAndTexts(isActive);
		}
	}

	public virtual float GetProgress()
	{
		// Stored progress divided by the reward count: 2 of 4 rewards gives 0.5. With no rewards,
		// the float division yields infinity or NaN.
		return (float)GameData.Instance.getLiveEventProgress(_liveEvent.tournamentId) / (float)_liveEvent.rewards.Count;
	}

	protected override void ShowRewards()
	{
		RewardProgressBarHandler.gameObject.SetActive(true);
		RewardProgressBarHandler.clearRewards();
		int num = 0;
		foreach (LiveEventReward reward in _liveEvent.rewards)
		{
			// Rank points are passed as -1 here and written to the separate RewardRankPoints
			// labels instead, so 25 shows as "+25".
			RewardProgressBarHandler.addReward(reward.rewardType, reward.amount, (!(reward.chestName == string.Empty)) ? RewardChest : null, -1);
			RewardRankPoints[num].text = "+" + _liveEvent.rankPointsRewards[num];
			num++;
		}
		RewardProgressBarHandler.setProgress(GetProgress());
	}
}
