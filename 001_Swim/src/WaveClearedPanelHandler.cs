using System;
using UnityEngine;

/// <summary>
/// The small panel that shows the reward of a cleared wave or a kill during a live event.
/// </summary>
public class WaveClearedPanelHandler : MonoBehaviour
{
    public void SetReward(RewardType rewardType, int amount, TokenCurrencyChest chest, bool option, string killedName)
    {
        throw new NotImplementedException("live events: comes with its own issue");
    }
}
