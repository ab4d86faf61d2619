using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the chapters past the authored ones: their planets, backgrounds and star requirements,
/// and holds the hints shown for a mission.
/// </summary>
[Serializable]
public class MissionsGenerator
{
    /// <summary>Stars each generated chapter needs on top of the one before it.</summary>
    public int GeneratedChaptersStarsRequirement;
    public List<string> HintsIds = new List<string>();

    public Chapter GenerateRandomChapter(int chapterNumber, int chapterFirstPlanetNumber)
    {
        throw new NotImplementedException("galaxy: comes with its own issue");
    }

    public PlanetIds GetRandomPlanetType(int planetNumber)
    {
        throw new NotImplementedException("galaxy: comes with its own issue");
    }

    public Material GetRandomChapterBackgroundMaterial(int chapterNumber)
    {
        throw new NotImplementedException("galaxy: comes with its own issue");
    }

    public Texture GetRandomChapterBackgroundPalette(int chapterNumber)
    {
        throw new NotImplementedException("galaxy: comes with its own issue");
    }
}
