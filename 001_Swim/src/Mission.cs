using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A mission of the campaign: its objectives and star conditions.</summary>
public class Mission : MonoBehaviour
{
    public List<Objective> Objectives = new List<Objective>();
    public List<StarCondition> starConditionsList = new List<StarCondition>();
    public PlanetIds PlanetType;

    public bool IsBossFight()
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }
}
