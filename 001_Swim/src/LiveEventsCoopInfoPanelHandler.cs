/*
 * Shows a window of a co-op event's rewards on a progress bar, sized to the bar's reward
 * containers and placed around the player's current progress. The bar's fill is that progress
 * measured inside the window.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

public class LiveEventsCoopInfoPanelHandler : LiveEventsInfoPanelHandler
{
    [Header("Coop Info Panel Specifics")]
    public RewardProgressBar progressBar;

    protected override void SetUpInfo()
    {
        base.SetUpInfo();       
        // Progress is taken as a count of steps already passed, so it is one less than the tile's
        // progress value.
        int Progress = (int)LiveEventsTileHandlerReference.GetProgress() - 1;        
        // The window starts at the current step but is pulled back so that a full set of
        // containers still fits. For example, with progress 5, 10 rewards and 3 containers, the
        // start is min(4, 7) = 4 and rewards 4 to 6 are shown.
        int StartOfRewardIndex = Mathf.Min(Progress, _liveEvent.rewards.Count - progressBar.rewardContainers.Count);
        if(StartOfRewardIndex < 0)
        {
            StartOfRewardIndex = 0;
        }

        int rewardAmountToShow = Mathf.Min(StartOfRewardIndex + progressBar.rewardContainers.Count, _liveEvent.rewards.Count);

        int containerIndex = 0;
        for (int i = StartOfRewardIndex; i < rewardAmountToShow; i++)
        {
            // When there are fewer rank-point entries than rewards, the later rewards reuse the
            // last rank-point entry.
            int rankPointsIndex = Mathf.Min(i, _liveEvent.rankPointsRewards.Count - 1);

            progressBar.addReward(_liveEvent.rewards[i].rewardType,
                _liveEvent.rewards[i].amount,
                null,
                _liveEvent.rankPointsRewards[rankPointsIndex]);

            containerIndex++;
        }

        // The fill is measured from the window's start. In the example above it is (4 + 1 - 4) / 3
        // = 1/3.
        progressBar.setProgress((float)(Progress +1 - StartOfRewardIndex) / (float)progressBar.rewardContainers.Count);
    }
}
