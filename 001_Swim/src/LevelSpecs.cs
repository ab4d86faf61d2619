using System;
using UnityEngine;

/// <summary>
/// A planet's level settings: the calm and combat music LevelMusic cross-fades, by PlanetIds
/// (Resources Config/Lists/LevelSpecs).
/// </summary>
[Serializable]
public class LevelSpecs
{
    public AudioClip calmMusic;
    public AudioClip combatMusic;
}
