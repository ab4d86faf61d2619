using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the progress of the player's trophies. The trophies live in GameData's player data
/// (GameData.Instance.getTrophies()), which saves them with the rest of the player's record.
/// </summary>
public static class TrophiesManager
{
    /// <summary>Completes the trophy; a trophy already completed stays as it is.</summary>
    public static void SetTrophyProgressToCompleted(Trophy trophy)
    {
        if (trophy == null || trophy.IsProgressCompleted())
        {
            return;
        }
        trophy.Progress = trophy.TargetValueProgress;
        trophyCompleted(trophy, null);
    }

    /// <summary>
    /// Adds amount to the progress of each trophy of the list whose conditions the parameters
    /// meet (parameters may be null), up to its target. With saveImmediately the player data is
    /// saved at once; otherwise it is saved with the player's next save.
    /// </summary>
    public static void AddListTrophyProgress(List<Trophy> trophies, int amount, Dictionary<string, string> parameters, bool saveImmediately)
    {
        if (trophies == null)
        {
            return;
        }
        foreach (Trophy trophy in trophies)
        {
            if (trophy == null || trophy.IsProgressCompleted() || !trophy.MatchesConditions(parameters))
            {
                continue;
            }
            trophy.Progress = Mathf.Min(trophy.Progress + amount, trophy.TargetValueProgress);
            if (trophy.IsProgressCompleted())
            {
                trophyCompleted(trophy, parameters);
            }
        }
        if (saveImmediately)
        {
            GameData.Instance.savePlayerData();
        }
    }

    /// <summary>
    /// Sets the progress of each trophy of the list to value (a count kept elsewhere, e.g. the
    /// number of first places), up to its target. Progress never goes down.
    /// </summary>
    public static void SetListTrophyProgress(List<Trophy> trophies, int value)
    {
        if (trophies == null)
        {
            return;
        }
        foreach (Trophy trophy in trophies)
        {
            if (trophy == null || trophy.IsProgressCompleted() || value <= trophy.Progress)
            {
                continue;
            }
            trophy.Progress = Mathf.Min(value, trophy.TargetValueProgress);
            if (trophy.IsProgressCompleted())
            {
                trophyCompleted(trophy, null);
            }
        }
    }

    /// <summary>
    /// The share (in percent) of all players who have the trophy, as remote config publishes it
    /// (resource "TrophiesStatistics", one attribute per trophy id); 0 while it publishes none.
    /// </summary>
    public static float GetPercentageOfPlayersThatHaveTrophy(string id)
    {
        return SWRVE.GetResourceAttribute("TrophiesStatistics", id, 0f);
    }

    /// <summary>
    /// Completes the base-building trophies that the player's base already deserves, when buildings
    /// are put in the base at once (BaseController.AddBuildingAtLevel). The trophy collection holds
    /// no trophy earned by the buildings a base has: its base trophies (ClaimCrystals,
    /// ExchangeGemsForCoins) are completed by their own actions when they happen, so there is none
    /// to catch up on.
    /// </summary>
    public static void RetroactivelyActivateBaseBuildingTrophies()
    {
    }

    private static void trophyCompleted(Trophy trophy, Dictionary<string, string> parameters)
    {
        string details = string.Empty;
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                details += " " + parameter.Key + "=" + parameter.Value;
            }
        }
        Debug.Log("Trophies: completed " + trophy.Id + details);
    }
}
