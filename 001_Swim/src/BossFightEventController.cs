using System;
using UnityEngine;

/// <summary>Runs a boss fight live event.</summary>
public class BossFightEventController : MonoBehaviour
{
    private static BossFightEventController instance;
    public static BossFightEventController Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
    }

    public void debugEndEvent(bool completed)
    {
        throw new NotImplementedException("live events: comes with its own issue");
    }

    public void initializeRewards(RewardProgressBar rewardProgressBar)
    {
        throw new NotImplementedException("live events: comes with its own issue");
    }
}
