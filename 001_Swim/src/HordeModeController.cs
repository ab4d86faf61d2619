using System;
using UnityEngine;

/// <summary>Runs a horde live event.</summary>
public class HordeModeController : MonoBehaviour
{
    private static HordeModeController instance;
    public static HordeModeController Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
    }

    public void debugEndHorde(bool completed)
    {
        throw new NotImplementedException("live events: comes with its own issue");
    }

    public void initializeRewards(RewardProgressBar rewardProgressBar)
    {
        throw new NotImplementedException("live events: comes with its own issue");
    }
}
