/*
 * Fills the boss fight info panel's reward bar after the base setup. Each reward is paired with
 * rank points by index, progress comes from the tile handler, and already gained rewards are
 * checkmarked.
 */
using UnityEngine;

public class LiveEventsBossFightInfoPanelHandler : LiveEventsInfoPanelHandler
{
	[Header("Horde Info Panel Specifics")]
	public RewardProgressBar RewardProgressBarHandler;

	protected LiveEventsBossFightTileHandler LiveEventsHordeTileHandlerReference;

	protected override void SetUpInfo()
	{
		base.SetUpInfo();
		// The tile reference must be a boss fight tile, or this cast throws.
		LiveEventsHordeTileHandlerReference = (LiveEventsBossFightTileHandler)LiveEventsTileHandlerReference;
		RewardProgressBarHandler.clearRewards();
		int num = 0;
		foreach (LiveEventReward reward in _liveEvent.rewards)
		{
			// rankPointsRewards needs at least as many entries as rewards. The chest icon is
			// passed only when the reward names a chest.
			RewardProgressBarHandler.addReward(reward.rewardType, reward.amount, (!(reward.chestName == string.Empty)) ? RewardChest : null, _liveEvent.rankPointsRewards[num]);
			num++;
		}
		float progress = LiveEventsHordeTileHandlerReference.GetProgress();
		RewardProgressBarHandler.setProgress(progress);
		// The first gained rewards, counted from the start of the bar, get checkmarks.
		for (int i = 0; i < RewardProgressBarHandler.getNumberOfGainedRewards(); i++)
		{
			RewardProgressBarHandler.checkmarkReward(i);
		}
	}
}
