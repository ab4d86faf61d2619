/*
 * Builds the versus event's info panel. After the base setup, it adds one reward entry for each
 * event reward to the container and pairs each entry with a rank-points value.
 */
using UnityEngine;

public class LiveEventsVersusInfoPanelHandler : LiveEventsInfoPanelHandler
{
    [Header("Versus Info Panel Specifics")]
    public EndlesRewardsReward rewardPrefab;
    public Transform rewardsContainer;

    protected override void SetUpInfo()
    {
        base.SetUpInfo();
        for (int i = 0; i < _liveEvent.rewards.Count; i++)
        {
            var infoPanelReward = Instantiate(rewardPrefab, rewardsContainer);
            infoPanelReward.gameObject.SetActive(true);
            // With 3 rewards and 2 rank-points entries, reward 2 reuses entry 1.
            int rankPointsRewardIndex = Mathf.Min(i, _liveEvent.rankPointsRewards.Count - 1);
            infoPanelReward.SetReward(new RewardProgressBar.RewardItem(_liveEvent.rewards[i].rewardType, _liveEvent.rewards[i].amount, null, _liveEvent.rankPointsRewards[rankPointsRewardIndex]), false);
        }
    }
}
