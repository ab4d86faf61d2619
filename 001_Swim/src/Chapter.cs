using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One chapter of the galaxy campaign: its missions in order, the boss fights of its boss missions
/// (one entry per boss mission, in order), the stars that unlock it and its background.
/// </summary>
[Serializable]
public class Chapter
{
    public List<Mission> Missions = new List<Mission>();
    public List<BossFightConfig> BossFights = new List<BossFightConfig>();
    public int StarsNeededToUnlock;
    public Material BackgroundMaterial;
    public Texture BackgroundGradientPalette;
}
