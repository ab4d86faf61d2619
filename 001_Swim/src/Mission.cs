using System.Collections.Generic;
using UnityEngine;

/// <summary>A mission of the campaign: its objectives and star conditions.</summary>
public class Mission : MonoBehaviour
{
    public List<Objective> Objectives = new List<Objective>();
    public List<StarCondition> starConditionsList = new List<StarCondition>();
    public PlanetIds PlanetType;
    // A boss mission is fought against its chapter's next BossFights entry.
    public bool BossFight;
    // Enemy health and damage are scaled by these on this mission.
    public float HealthDifficultyMultiplier = 1f;
    public float DamageDifficultyMultiplier = 1f;

    public bool IsBossFight()
    {
        return BossFight;
    }
}
