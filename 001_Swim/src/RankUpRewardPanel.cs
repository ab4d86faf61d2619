using System;
using UnityEngine;

/// <summary>
/// The panel shown when the player's rank goes up.
/// </summary>
public class RankUpRewardPanel : MonoBehaviour
{
    /// <summary>
    /// Whether a rank-up from a claim in the menu is being shown: Play and claims wait until its Continue.
    /// </summary>
    public static bool isShown;

    /// <summary>Whether continuing may change the scene.</summary>
    public bool canChangeScene;

    /// <summary>Run when the player continues.</summary>
    public Action OnContinue;

    public void Show()
    {
        gameObject.SetActive(true);
        // The rank-up is shown now, so the next results screen has none due.
        GameData.Instance.shouldShowRankUpPopup();
    }

    /// <summary>Continue: closes the panel, lets Play and claims go on, and runs OnContinue.</summary>
    public void Continue()
    {
        gameObject.SetActive(false);
        isShown = false;
        if (OnContinue != null)
        {
            OnContinue();
        }
    }
}
