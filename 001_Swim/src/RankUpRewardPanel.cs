using System;
using UnityEngine;

/// <summary>
/// The panel shown when the player's rank goes up.
/// </summary>
public class RankUpRewardPanel : MonoBehaviour
{
    /// <summary>Whether a rank-up is waiting to be shown.</summary>
    public static bool isShown;

    /// <summary>Whether continuing may change the scene.</summary>
    public bool canChangeScene;

    /// <summary>Run when the player continues.</summary>
    public Action OnContinue;

    public void Show()
    {
        gameObject.SetActive(true);
    }
}
