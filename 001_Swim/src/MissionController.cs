using System;
using UnityEngine;

/// <summary>Runs the objectives of the current mission.</summary>
public class MissionController : MonoBehaviour
{
    private static MissionController instance;
    public static MissionController Instance { get { return instance; } }

    public GameObject ObjectivesTracker;

    /// <summary>Raised when an objective starts, progresses or ends.</summary>
    public event Action ObjectivesStatusChanged;

    void Awake()
    {
        instance = this;
    }

    public void OnObjectivesStatusChanged()
    {
        if (ObjectivesStatusChanged != null)
        {
            ObjectivesStatusChanged();
        }
    }

    public void CompleteObjectives()
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }

    public bool AreAllMandatoryObjectivesCompleted()
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }

    public IObjectiveHandler[] getOptionalObjectives()
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }

    public int getOptionalObjectiveIndex(GameObject objective)
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }

    public static string GetBossName(int level, bool localized)
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }
}
