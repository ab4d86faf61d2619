using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The galaxy map's chapters, shown one at a time and scrolled sideways: the shown chapter's planets
/// (one slot per mission, in order), its locked-chapter info, and taps on its planets. The player
/// scrolls up to the chapter after the one of the mission to play; a planet up to that mission is
/// selected, a later one is unavailable.
/// </summary>
public class ChaptersScrollView : MonoBehaviour
{
	// One slot per mission of a chapter (8, the longest chapter), in order.
	public List<Transform> PlanetSlots;
	public LockedChapterInfo LockedChapterInfo;
	// Where the map's elements start and the size of one chapter's map.
	public Vector2 MapElementsOffset;
	public Vector2 MapSize;
	// What the simplified map hides.
	public List<GameObject> DetailObjects;

	public event Action<int> ChapterChanged;
	public event Action<int> ChapterGoingToChange;
	public event Action<Mission, int, BossFightConfig> PlanetSelected;
	public event Action UnavailablePlanetSelected;

	private int currentChapterNumber;

	public Vector2 GetMapElementsOffset()
	{
		return MapElementsOffset;
	}

	public Vector2 GetMapSize()
	{
		return MapSize;
	}

	public void ForceSetCurrentChapter(int chapterNumber)
	{
		currentChapterNumber = chapterNumber;
		showChapter();
		if (ChapterChanged != null)
		{
			ChapterChanged(chapterNumber);
		}
	}

	/// <summary>
	/// Scrolls to the chapter (a swipe or a navigation tap); chapters before the first or past the
	/// last one the player may see are not scrolled to.
	/// </summary>
	public void ScrollToChapter(int chapterNumber)
	{
		if (chapterNumber < 1 || chapterNumber > getLastChapterToShow() || chapterNumber == currentChapterNumber)
		{
			return;
		}
		if (ChapterGoingToChange != null)
		{
			ChapterGoingToChange(chapterNumber);
		}
		ForceSetCurrentChapter(chapterNumber);
	}

	public void NextChapter()
	{
		ScrollToChapter(currentChapterNumber + 1);
	}

	public void PreviousChapter()
	{
		ScrollToChapter(currentChapterNumber - 1);
	}

	/// <summary>
	/// A tap on the planet in the slot of that index of the shown chapter.
	/// </summary>
	public void SelectPlanet(int slotIndex)
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		int missionNumber = campaign.GetChapterFirstPlanetNumber(currentChapterNumber) + slotIndex;
		if (missionNumber <= campaign.GetPlayerCurrentMissionNumber())
		{
			if (PlanetSelected != null)
			{
				Mission mission = campaign.GetChapter(currentChapterNumber).Missions[slotIndex];
				PlanetSelected(mission, missionNumber, campaign.GetBossFightConfig(missionNumber));
			}
		}
		else if (UnavailablePlanetSelected != null)
		{
			UnavailablePlanetSelected();
		}
	}

	/// <summary>
	/// The position of the mission's planet; zero when its chapter is not the one shown.
	/// </summary>
	public Vector3 Get3DPlanetPosition(int missionNumber)
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		if (campaign.GetMissionChapterNumber(missionNumber) != currentChapterNumber)
		{
			return Vector3.zero;
		}
		return PlanetSlots[missionNumber - campaign.GetChapterFirstPlanetNumber(currentChapterNumber)].position;
	}

	public void SetSimplifiedApperance()
	{
		foreach (GameObject detail in DetailObjects)
		{
			detail.SetActive(false);
		}
	}

	private int getLastChapterToShow()
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		return campaign.GetMissionChapterNumber(campaign.GetPlayerCurrentMissionNumber()) + 1;
	}

	private void showChapter()
	{
		int missionsCount = GameData.Instance.getCampaign().GetChapterMissionsCount(currentChapterNumber);
		for (int i = 0; i < PlanetSlots.Count; i++)
		{
			PlanetSlots[i].gameObject.SetActive(i < missionsCount);
		}
		// It hides itself when the chapter is not locked.
		LockedChapterInfo.gameObject.SetActive(true);
		LockedChapterInfo.SetChapter(currentChapterNumber);
	}
}
