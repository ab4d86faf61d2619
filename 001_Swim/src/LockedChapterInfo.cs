/*
 * Explains why a map chapter is locked, choosing one of three messages from star progress and the
 * player's current mission, and hides itself when none applies.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockedChapterInfo : MonoBehaviour
{
	public Text LockedNeededStarsText;
	public GameObject LockedStarsParent;
	public Text LockedDescriptionText;

	public void SetChapter(int chapterNumber)
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		int nextChapterToUnlockWithStars = campaign.GetNextChapterToUnlockWithStars();
		int starsNeededToUnlockDisplayedChapter = campaign.GetAmountOfStarsToUnlockChapter(chapterNumber);
		bool chapterRequirementStarsCompleted = chapterNumber >= nextChapterToUnlockWithStars;
		int playerBlockedMissionNumber = campaign.GetPlayerCurrentMissionNumber();
		int playerBlockedMissionChapterNumber = campaign.GetMissionChapterNumber(playerBlockedMissionNumber);
		bool displayedChapterBlocked = chapterNumber > playerBlockedMissionChapterNumber;
		bool definedMissionsCompleted = playerBlockedMissionChapterNumber > campaign.GetDefinedChaptersAmount();
		bool isDefinedChapter = chapterNumber <= campaign.GetDefinedChaptersAmount();
		bool showText = false;

		LockedStarsParent.gameObject.SetActive(false);

		// The stars message appears only for the chapter right after the player's current chapter,
		// and only when that chapter is also the next one locked by stars; it shows current stars
		// over needed stars.
		if (chapterNumber == nextChapterToUnlockWithStars && chapterRequirementStarsCompleted && chapterNumber == playerBlockedMissionChapterNumber + 1)
		{
			LockedStarsParent.gameObject.SetActive(true);
			LockedNeededStarsText.text = GameData.Instance.getStarsCount() + "/" + starsNeededToUnlockDisplayedChapter;
			LockedDescriptionText.text = Localizer.text("COLLECT_MORE_STARS_TO_UNLOCK_CHAPTER");
			showText = true;
		}
		else if (displayedChapterBlocked && !definedMissionsCompleted && isDefinedChapter == false)
		{
			// This message covers a generated chapter past the player while the player is still
			// within the authored chapters.
			LockedDescriptionText.text = Localizer.text("DEFEAT_XELDAR_TO_UNLOCK_ENDLESS_MODE");
			showText = true;
		}
		else if (displayedChapterBlocked)
		{
			// Any other chapter past the player's current chapter gets this message.
			LockedDescriptionText.text = Localizer.text("FINISH_PREVIOUS_CHAPTER_TO_UNLOCK");
			showText = true;
		}

		// The whole panel is hidden when no case matched.
		gameObject.SetActive(showText);
	}
}
