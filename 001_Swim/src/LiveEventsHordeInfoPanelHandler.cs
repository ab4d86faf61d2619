/*
 * Extends the base info panel for horde events by filling a reward progress bar from the event's
 * rewards and ticking the rewards already earned.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventsHordeInfoPanelHandler : LiveEventsInfoPanelHandler
{
    [Header("Horde Info Panel Specifics")]
    public RewardProgressBar RewardProgressBarHandler;

    protected LiveEventsHordeTileHandler LiveEventsHordeTileHandlerReference;

    protected override void SetUpInfo()
    {
        base.SetUpInfo();
        // The cast needs the tile passed to SetEvent to be a horde tile; any other tile type makes
        // it throw.
        LiveEventsHordeTileHandlerReference = (LiveEventsHordeTileHandler)LiveEventsTileHandlerReference;
        RewardProgressBarHandler.clearRewards();
        int i = 0;
        foreach (LiveEventReward LER in _liveEvent.rewards)
        {
            // rankPointsRewards is read in step with rewards, so it needs at least as many
            // entries; an empty chest name adds the reward without a chest.
            RewardProgressBarHandler.addReward(LER.rewardType, LER.amount, LER.chestName == string.Empty ? null : RewardChest, _liveEvent.rankPointsRewards[i]);
            i++;
        }
        float Progress = LiveEventsHordeTileHandlerReference.GetProgress();
        RewardProgressBarHandler.setProgress(Progress);
        for (int i2 = 0; i2 < RewardProgressBarHandler.getNumberOfGainedRewards(); i2++)
        {
            RewardProgressBarHandler.checkmarkReward(i2);
        }
    }
}
