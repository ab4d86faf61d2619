using System;
using System.Collections.Generic;

/// <summary>
/// One trophy (achievement) of the trophy room: its progress counts up to TargetValueProgress.
/// A trophy with conditions counts only the progress reported with matching parameters (e.g.
/// SOURCE = TURRET, PLANET = 5).
/// </summary>
[Serializable]
public class Trophy
{
    [Serializable]
    public class Condition
    {
        public string key;
        public string value;
    }

    public string Id;
    public int TargetValueProgress;
    public int Progress;
    public List<Condition> Conditions = new List<Condition>();
    // The trophy's tier (emblem, name, text colour) and icon, shown when its reward is claimed.
    public TrophyTier Tier;
    public UnityEngine.Sprite Icon;

    public bool IsProgressCompleted()
    {
        return Progress >= TargetValueProgress;
    }

    /// <summary>True when every condition of the trophy is met by the parameters (which may be null).</summary>
    public bool MatchesConditions(Dictionary<string, string> parameters)
    {
        foreach (Condition condition in Conditions)
        {
            string value;
            if (parameters == null || !parameters.TryGetValue(condition.key, out value) || value != condition.value)
            {
                return false;
            }
        }
        return true;
    }
}
