using System;
using UnityEngine;

/// <summary>
/// How bullets look on one planet.
/// </summary>
[Serializable]
public class LookConfig
{
    public PlanetIds planetId;
    public ParticleSystem.MinMaxGradient RootGradient;
    public ParticleSystem.MinMaxGradient ChildGradient;
    // The hit effect's colour; each particle system keeps its own alpha.
    public Color HitFxColor;
}
