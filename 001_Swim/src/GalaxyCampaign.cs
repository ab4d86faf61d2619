/*
 * Maps 1-based mission (planet) numbers onto authored chapters and, past their end, onto generated
 * chapters of 8 missions each. OnEnable flattens Chapters into lookup tables: the missions in
 * order, each mission's chapter, each chapter's first mission number (plus one extra entry for the
 * first number past the authored missions) and each authored boss mission's config. Queries for
 * numbers inside the authored range read those tables. Numbers above that range are computed or
 * handed to the generators, which receive the mission or chapter number. Star counts and the
 * highest completed level from GameData decide which chapter and mission the player has reached.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GalaxyCampaign", menuName = "Config/Galaxy/GalaxyCampaign")]
public class GalaxyCampaign : ScriptableObject
{
	/// <summary>
	/// Authored chapters in play order; IsXeldarFightMission, GetNextChapterToUnlockWithStars and
	/// GetAmountOfStarsToUnlockChapter index the first or last entry, so they need at least one
	/// chapter.
	/// </summary>
	public List<Chapter> Chapters;
	public MissionsGenerator MissionsGenerator;
	public BossFightsGenerator BossFightsGenerator;
	public RandomNameGenerator RandomPlanetNamesGenerator;
	public List<StarsRewardChest> ChestRewards;

	/// <summary>
	/// Authored missions flattened in play order; the list index is the mission number minus one.
	/// </summary>
	private List<Mission> planets;
	/// <summary>
	/// Mission number to 1-based chapter number, for authored missions only.
	/// </summary>
	private Dictionary<int, int> missionsChapterNumbers;
	/// <summary>
	/// Mission number to boss config, for authored boss missions only.
	/// </summary>
	private Dictionary<int, BossFightConfig> missionsBossFights;
	/// <summary>
	/// Chapter number to its first mission number, with one extra entry for chapter Chapters.Count
	/// + 1.
	/// </summary>
	private Dictionary<int, int> chaptersFirstMissionsNumbers;

	/// <summary>
	/// The tables are rebuilt from scratch only here, so they reflect Chapters as it was when the
	/// asset was last enabled.
	/// </summary>
	private void OnEnable()
	{
		planets = new List<Mission>();
		missionsChapterNumbers = new Dictionary<int, int>();
		missionsBossFights = new Dictionary<int, BossFightConfig>();
		chaptersFirstMissionsNumbers = new Dictionary<int, int>();

		int chapterFirstMissionNumber = 1;
		int currentMissionNumber = 1;

		for (int chapterIndex = 0; chapterIndex < Chapters.Count; chapterIndex++)
		{
			for (int missionIndex = 0; missionIndex < Chapters[chapterIndex].Missions.Count; missionIndex++)
			{
				Mission mission = Chapters[chapterIndex].Missions[missionIndex];
				planets.Add(mission);
				missionsChapterNumbers.Add(currentMissionNumber, chapterIndex + 1);
				currentMissionNumber++;
			}

			// Example with chapters of 5 and 7 missions: entries 1→1 and 2→6 are added here, then
			// 3→13 after the loop.
			chaptersFirstMissionsNumbers.Add(chapterIndex + 1, chapterFirstMissionNumber);
			chapterFirstMissionNumber += Chapters[chapterIndex].Missions.Count;
		}
		// This extra entry holds the first mission number past the authored ones;
		// GetTotalDefinedMissions and GetChapterFirstPlanetNumber read it.
		chaptersFirstMissionsNumbers.Add(Chapters.Count + 1, chapterFirstMissionNumber);

		// The second pass restarts at 1 so its numbers match those given in the first pass.
		currentMissionNumber = 1;

		for (int chapterIndex = 0; chapterIndex < Chapters.Count; chapterIndex++)
		{
			// Boss configs are taken in order within each chapter: the n-th boss mission gets
			// BossFights[n-1], so BossFights needs at least as many entries as the chapter has
			// boss missions.
			int bossFightIndex = 0;

			for (int missionIndex = 0; missionIndex < Chapters[chapterIndex].Missions.Count; missionIndex++)
			{
				if (Chapters[chapterIndex].Missions[missionIndex].IsBossFight())
				{
					missionsBossFights.Add(currentMissionNumber, Chapters[chapterIndex].BossFights[bossFightIndex]);
					bossFightIndex++;
				}

				currentMissionNumber++;
			}
		}
	}

	private Mission getDefinedMission(int planetNumber)
	{
		// There is no range check; only numbers from 1 to GetTotalDefinedMissions are valid here.
		int index = planetNumber - 1;
		return planets[index];
	}

	public Mission GetFirstMission()
	{
		return getDefinedMission(1);
	}

	public PlanetIds GetPlanetType(int planetNumber)
	{
		int definedPlanetsLength = GetTotalDefinedMissions();

		if (planetNumber <= definedPlanetsLength)
		{
			return getDefinedMission(planetNumber).PlanetType;
		}

		else
		{
			return MissionsGenerator.GetRandomPlanetType(planetNumber);
		}
	}

	public bool IsBossFight(int planetNumber)
	{
		int definedPlanetsLength = GetTotalDefinedMissions();

		if (planetNumber <= definedPlanetsLength)
		{
			return getDefinedMission(planetNumber).IsBossFight();
		}

		else
		{
			// Among generated missions every 8th one is a boss fight, the last of each generated
			// chapter; with 12 authored missions these are 20, 28 and so on.
			return (planetNumber - definedPlanetsLength) % 8 == 0;
		}
	}

	public int GetMissionChapterNumber(int planetNumber)
	{
		if (missionsChapterNumbers.ContainsKey(planetNumber))
		{
			return missionsChapterNumbers[planetNumber];
		}
		else
		{
			int definedPlanetsLength = GetTotalDefinedMissions();
			// Integer division groups generated missions into chapters of 8. With 12 authored
			// missions in 2 chapters: mission 13 gives 0/8 + 3 = 3, mission 20 gives 7/8 + 3 = 3,
			// and mission 21 gives 4.
			return ((planetNumber - definedPlanetsLength - 1) / 8) + GetDefinedChaptersAmount() + 1;
		}
	}

	public int GetMissionChapterPlanetsCount(int planetNumber)
	{
		int chapterNumber = GetMissionChapterNumber(planetNumber);
		if (chapterNumber <= Chapters.Count)
		{
			return Chapters[chapterNumber - 1].Missions.Count;
		}
		else
		{
			return 8;
		}
	}

	public int GetTotalDefinedMissions()
	{
		// With chapters of 5 and 7 missions the extra entry is 13, so this returns 12.
		return GetChapterFirstPlanetNumber(GetDefinedChaptersAmount() + 1) - 1;
	}

	public BossFightConfig GetBossFightConfig(int planetNumber)
	{
		// Non-boss missions get null.
		if (!IsBossFight(planetNumber))
			return null;

		if (missionsBossFights.ContainsKey(planetNumber))
			return missionsBossFights[planetNumber];
		else
			return BossFightsGenerator.GenerateRandomBossFight(planetNumber);
	}

	public int GetDefinedChaptersAmount()
	{
		return Chapters.Count;
	}

	public int GetChapterFirstPlanetNumber(int chapternumber)
	{
		if (chaptersFirstMissionsNumbers.ContainsKey(chapternumber))
		{
			return chaptersFirstMissionsNumbers[chapternumber];
		}
		else
		{
			// Counts generated chapters of 8 from the sentinel, the first mission after the
			// authored ones, as GetMissionChapterNumber does.
			int chapterstoSkip = chapternumber - GetDefinedChaptersAmount() - 1;
			int lastDefinedMissionNumber = chaptersFirstMissionsNumbers[GetDefinedChaptersAmount() + 1];
			// Example with 2 authored chapters and the extra entry at 13: chapter 4 starts at 13 +
			// (4 - 2 - 1) * 8 = 21.
			int chapterfirstmissionnumber = lastDefinedMissionNumber + (chapterstoSkip * 8);
			return chapterfirstmissionnumber;
		}
	}

	public Chapter GetChapter(int chapterNumber)
	{
		if (chapterNumber <= Chapters.Count)
		{
			return Chapters[chapterNumber - 1];
		}
		else
		{
			// The generated chapter is given its number and its first mission number, e.g. chapter
			// 3 starting at 13.
			return MissionsGenerator.GenerateRandomChapter(chapterNumber, GetChapterFirstPlanetNumber(chapterNumber));
		}
	}

	public string GetRandomMissionHint(int missionNumber)
	{
		// Reseeding Unity's shared random state from the mission number makes the same mission
		// always pick the same hint; later Random calls continue from this seed.
		UnityEngine.Random.InitState(missionNumber * 12345);
		return MissionsGenerator.HintsIds[UnityEngine.Random.Range(0, MissionsGenerator.HintsIds.Count)];
	}

	public string GetBossName(int missionNumber, bool localize)
	{
		int namePartsAmount = 29;
		int seed = missionNumber - 1;
		// Seeding with the mission number minus one makes each mission's name repeatable. The
		// upper bound of the int Range is exclusive, so both indices fall in 0..29.
		UnityEngine.Random.InitState(seed);
		int nicknameIndex = UnityEngine.Random.Range(0, namePartsAmount + 1);
		int characteristicIndex = UnityEngine.Random.Range(0, namePartsAmount + 1);

		string characteristicLocalizationKey = "BOSS_NAME_CHARACTERISTIC_" + characteristicIndex;
		string nicknameLocalizationKey = "BOSS_NAME_NICK_" + nicknameIndex;

		// The check goes through GameData's campaign rather than this instance.
		if (GameData.Instance.getCampaign().IsXeldarFightMission(missionNumber))
		{
			characteristicLocalizationKey = "BOSS_NAME_CHARACTERISTIC_XELDAR";
			nicknameLocalizationKey = "BOSS_NAME_NICK_XELDAR";
		}

		if (localize)
		{
			// The characteristic text is used as a format string, and the nickname text is
			// inserted into it.
			return string.Format(Localizer.text(characteristicLocalizationKey), Localizer.text(nicknameLocalizationKey));
		}
		else
		{
			// Without localizing, the two keys are returned joined by an underscore.
			return characteristicLocalizationKey + "_" + nicknameLocalizationKey;
		}
	}

	public int GetChapterMissionsCount(int chapterNumber)
	{
		if (chapterNumber <= Chapters.Count)
			return Chapters[chapterNumber - 1].Missions.Count;
		else
			return 8;
	}

	public bool IsXeldarFightMission(int missionNumber)
	{
		// Only two numbers count: the one equal to chapter 1's mission count (5 when chapter 1 has
		// 5 missions) and the last authored mission (12 for chapters of 5 and 7).
		int firstPlanetNumber = Chapters[0].Missions.Count;
		int lastPlanetNumber = GetChapterFirstPlanetNumber(Chapters.Count + 1) - 1;

		return (missionNumber == firstPlanetNumber || missionNumber == lastPlanetNumber);
	}

	public int GetNextChapterToUnlockWithStars()
	{
		int stars = GameData.Instance.getStarsCount();

		// The first authored chapter whose requirement exceeds the player's stars is the next one
		// to unlock.
		for (int chapterIndex = 0; chapterIndex < Chapters.Count; chapterIndex++)
		{
			if (Chapters[chapterIndex].StarsNeededToUnlock > stars)
				return chapterIndex + 1;
		}

		int lastChapterStarsRequirement = Chapters[Chapters.Count - 1].StarsNeededToUnlock;
		int starsOffsetFromLastChapterReq = stars - lastChapterStarsRequirement;
		// Once every authored requirement is met, each further GeneratedChaptersStarsRequirement
		// stars unlocks one more generated chapter. Example: 3 chapters, the last needs 100, the
		// step is 20, the player has 145 stars: 3 + 45 / 20 + 1 = 6.
		return Chapters.Count + starsOffsetFromLastChapterReq / MissionsGenerator.GeneratedChaptersStarsRequirement + 1;
	}

	public int GetAmountOfStarsToUnlockChapter(int chapterNumber)
	{
		if (chapterNumber > Chapters.Count)
		{
			// This is the inverse of the extrapolation above: with the same numbers, chapter 6
			// needs 100 + 20 * 3 = 160 stars.
			return Chapters[Chapters.Count - 1].StarsNeededToUnlock + (MissionsGenerator.GeneratedChaptersStarsRequirement * (chapterNumber - Chapters.Count));
		}
		else
		{
			return Chapters[chapterNumber - 1].StarsNeededToUnlock;
		}
	}

	/// <summary>
	/// A chapter is discovered when it is not past the chapter of the player's current mission.
	/// </summary>
	public bool IsChapterDiscovered(int chapterNumber)
	{
		int playerBlockedMissionNumber = GetPlayerCurrentMissionNumber();
		int playerBlockedMissionChapterNumber = GetMissionChapterNumber(playerBlockedMissionNumber);
		return chapterNumber <= playerBlockedMissionChapterNumber;
	}

	public bool IsMissionDiscovered(int missionNumber)
	{
		int missionChapterNumber = GetMissionChapterNumber(missionNumber);
		return IsChapterDiscovered(missionChapterNumber);
	}

	public string GetPlanetName(int planetNumber)
	{
		return RandomPlanetNamesGenerator.GetRandomName(planetNumber);
	}

	public Material GetChapterBackgroundMaterial(int chapterNumber)
	{
		if (chapterNumber > Chapters.Count)
		{
			return MissionsGenerator.GetRandomChapterBackgroundMaterial(chapterNumber);
		}
		else
		{
			return Chapters[chapterNumber - 1].BackgroundMaterial;
		}
	}

	public Texture GetChapterGradientTexture(int chapterNumber)
	{
		if (chapterNumber > Chapters.Count)
		{
			return MissionsGenerator.GetRandomChapterBackgroundPalette(chapterNumber);
		}
		else
		{
			return Chapters[chapterNumber - 1].BackgroundGradientPalette;
		}
	}

	public int GetPlayerCurrentMissionNumber()
	{
		int nextChapterToUnlock = GetNextChapterToUnlockWithStars();

		// Adds two to the highest completed level. The result is kept as is when its chapter is
		// already open to the player's stars.
		int blockedMissionOrLastCompletedMissionNumber = GameData.Instance.getHighestCompletedLevel() + 1 + 1;
		int blockedMissionChapterNumber = GetMissionChapterNumber(blockedMissionOrLastCompletedMissionNumber);
		// Example: highest completed 10 gives 12. If mission 12 lies in chapter 2 and the next
		// star-locked chapter is 3, this returns 12; if the next locked chapter is 2, it returns
		// 11.
		bool playerBlocked = blockedMissionChapterNumber < nextChapterToUnlock;
		int currentPlayingSavedLevelNumber = blockedMissionOrLastCompletedMissionNumber;
		if (!playerBlocked)
		{
			currentPlayingSavedLevelNumber -= 1;
		}

		return currentPlayingSavedLevelNumber;
	}
}
