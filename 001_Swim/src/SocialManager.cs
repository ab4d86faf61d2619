using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent manager of the platform's achievements. Nothing reaches a store service: unlocked
/// achievements are kept in memory and logged.
/// </summary>
public class SocialManager : MonoBehaviour
{
    private static SocialManager instance = null;

    public static SocialManager Instance
    {
        get
        {
            return instance;
        }
    }

    private readonly HashSet<string> _unlockedAchievements = new HashSet<string>();

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Unlocks the achievement; unlocking one that is already unlocked does nothing.
    /// </summary>
    public void UnlockAchievement(string achievementId)
    {
        if (_unlockedAchievements.Add(achievementId))
        {
            Debug.Log("SocialManager: achievement unlocked " + achievementId);
        }
    }
}
