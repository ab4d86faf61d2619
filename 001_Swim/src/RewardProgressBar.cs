using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar of rewards earned one after another as the progress grows: with n rewards, reward i is
/// gained at a progress of (i + 1) / n, so the last one needs full progress.
/// </summary>
public class RewardProgressBar : MonoBehaviour
{
    /// <summary>One reward on the bar.</summary>
    [Serializable]
    public class RewardItem
    {
        public RewardType rewardType;
        public int rewardAmount;
        public TokenCurrencyChest chest;
        /// <summary>Rank points given with the reward; -1 when it gives none.</summary>
        public int rewardRankPoints;

        public RewardItem(RewardType rewardType, int rewardAmount, TokenCurrencyChest chest, int rankPoints)
        {
            this.rewardType = rewardType;
            this.rewardAmount = rewardAmount;
            this.chest = chest;
            rewardRankPoints = rankPoints;
        }
    }

    /// <summary>The place of one reward on the bar.</summary>
    [Serializable]
    public class RewardContainer
    {
        public GameObject rewardContainer;
        /// <summary>The mark shown on the reward once it is gained.</summary>
        public GameObject checkmark;
    }

    /// <summary>The places showing each reward, in reward order, set by the scene.</summary>
    public List<RewardContainer> rewardContainers = new List<RewardContainer>();

    /// <summary>The fill of the bar, set by the scene.</summary>
    public Image fillbar;

    protected List<RewardItem> _rewards = new List<RewardItem>();
    protected float _progress;
    protected int _numberOfGainedRewards;

    public void clearRewards()
    {
        _rewards.Clear();
        _numberOfGainedRewards = 0;
        updateRewardList();
    }

    /// <summary>Starts a new list of rewards, shown one per container.</summary>
    public void SetRewardsList()
    {
        _rewards = new List<RewardItem>();
        _numberOfGainedRewards = 0;
        updateRewardList();
    }

    public void addReward(RewardType rewardType, int amount, TokenCurrencyChest chest, int rankingPoints)
    {
        _rewards.Add(new RewardItem(rewardType, amount, chest, rankingPoints));
        updateRewardList();
    }

    /// <summary>Shows a container for each reward and hides the rest.</summary>
    protected virtual void updateRewardList()
    {
        for (int i = 0; i < rewardContainers.Count; i++)
        {
            if (rewardContainers[i].rewardContainer != null)
            {
                rewardContainers[i].rewardContainer.SetActive(i < _rewards.Count);
            }
        }
    }

    public virtual void setProgress(float progress)
    {
        _progress = progress;
        progress = Mathf.Clamp(progress, 0, 1);
        _numberOfGainedRewards = 0;
        for (int i = 0; i < _rewards.Count; i++)
        {
            if (progress >= (1f + i) / _rewards.Count)
            {
                _numberOfGainedRewards++;
            }
        }

        if (fillbar != null)
        {
            fillbar.fillAmount = progress;
        }
    }

    public float getProgress()
    {
        return _progress;
    }

    public int getNumberOfGainedRewards()
    {
        return _numberOfGainedRewards;
    }

    /// <summary>Coins of the gained rewards from index fromReward on.</summary>
    public int getCoinsReward(int fromReward)
    {
        return getGainedAmount(RewardType.REWARD_COINS, fromReward);
    }

    /// <summary>Gems of the gained rewards from index fromReward on.</summary>
    public int getGemsReward(int fromReward)
    {
        return getGainedAmount(RewardType.REWARD_GEMS, fromReward);
    }

    /// <summary>The last chest among the gained rewards from index fromReward on, or null.</summary>
    public TokenCurrencyChest getChestReward(int fromReward)
    {
        TokenCurrencyChest chest = null;
        for (int i = Mathf.Max(0, fromReward); i < _numberOfGainedRewards && i < _rewards.Count; i++)
        {
            if (_rewards[i].rewardType == RewardType.REWARD_CHEST && _rewards[i].chest != null)
            {
                chest = _rewards[i].chest;
            }
        }

        return chest;
    }

    /// <summary>Rank points of the first rewardCount rewards; -1 (none) counts as 0.</summary>
    public int getSumRankPointsReward(int rewardCount)
    {
        int sum = 0;
        for (int i = 0; i < rewardCount && i < _rewards.Count; i++)
        {
            sum += Mathf.Max(0, _rewards[i].rewardRankPoints);
        }

        return sum;
    }

    /// <summary>Shows reward i's checkmark: the reward is gained.</summary>
    public void checkmarkReward(int i)
    {
        if (i < rewardContainers.Count && rewardContainers[i].checkmark != null)
        {
            rewardContainers[i].checkmark.SetActive(true);
        }
    }

    /// <summary>Pops reward i's container in after delay seconds (hidden until then).</summary>
    public void scaleInReward(int i, float delay)
    {
        if (i < rewardContainers.Count && rewardContainers[i].rewardContainer != null)
        {
            Transform container = rewardContainers[i].rewardContainer.transform;
            container.localScale = Vector3.zero;
            StartCoroutine(scaleInAfter(container, delay));
        }
    }

    private IEnumerator scaleInAfter(Transform container, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (container != null)
        {
            container.localScale = Vector3.one;
        }
    }

    private int getGainedAmount(RewardType rewardType, int fromReward)
    {
        int sum = 0;
        for (int i = Mathf.Max(0, fromReward); i < _numberOfGainedRewards && i < _rewards.Count; i++)
        {
            if (_rewards[i].rewardType == rewardType)
            {
                sum += _rewards[i].rewardAmount;
            }
        }

        return sum;
    }
}
