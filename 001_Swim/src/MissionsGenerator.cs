using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the chapters past the authored ones: their planets, backgrounds and star requirements,
/// and holds the hints shown for a mission. Each pick is seeded by its planet or chapter number,
/// so a generated chapter is the same every time it is asked for.
/// </summary>
[Serializable]
public class MissionsGenerator
{
    private const int GENERATED_CHAPTER_MISSIONS = 8;

    /// <summary>Stars each generated chapter needs on top of the one before it.</summary>
    public int GeneratedChaptersStarsRequirement;
    public List<string> HintsIds = new List<string>();
    // The missions a generated chapter is made of; its last mission is one of BossMissions.
    public List<Mission> Missions = new List<Mission>();
    public List<Mission> BossMissions = new List<Mission>();
    public List<PlanetIds> PlanetTypes = new List<PlanetIds>();
    public List<Material> BackgroundMaterials = new List<Material>();
    public List<Texture> BackgroundPalettes = new List<Texture>();

    public Chapter GenerateRandomChapter(int chapterNumber, int chapterFirstPlanetNumber)
    {
        Chapter chapter = new Chapter();
        for (int i = 0; i < GENERATED_CHAPTER_MISSIONS; i++)
        {
            List<Mission> missions = i == GENERATED_CHAPTER_MISSIONS - 1 ? BossMissions : Missions;
            UnityEngine.Random.InitState(chapterFirstPlanetNumber + i);
            chapter.Missions.Add(missions[UnityEngine.Random.Range(0, missions.Count)]);
        }
        chapter.StarsNeededToUnlock = GameData.Instance.getCampaign().GetAmountOfStarsToUnlockChapter(chapterNumber);
        chapter.BackgroundMaterial = GetRandomChapterBackgroundMaterial(chapterNumber);
        chapter.BackgroundGradientPalette = GetRandomChapterBackgroundPalette(chapterNumber);
        return chapter;
    }

    public PlanetIds GetRandomPlanetType(int planetNumber)
    {
        UnityEngine.Random.InitState(planetNumber);
        return PlanetTypes[UnityEngine.Random.Range(0, PlanetTypes.Count)];
    }

    public Material GetRandomChapterBackgroundMaterial(int chapterNumber)
    {
        UnityEngine.Random.InitState(chapterNumber);
        return BackgroundMaterials[UnityEngine.Random.Range(0, BackgroundMaterials.Count)];
    }

    public Texture GetRandomChapterBackgroundPalette(int chapterNumber)
    {
        UnityEngine.Random.InitState(chapterNumber);
        return BackgroundPalettes[UnityEngine.Random.Range(0, BackgroundPalettes.Count)];
    }
}
