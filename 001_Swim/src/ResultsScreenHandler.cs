using System;
using UnityEngine;

/// <summary>
/// The results screen shown at the end of a mission.
/// </summary>
public class ResultsScreenHandler : MonoBehaviour
{
    public void showResults(bool missionCompleted)
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }
}
