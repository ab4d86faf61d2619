/*
 * On every enable, shows the next chapter that needs more stars and the player's stars against its
 * requirement, such as 145/160.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextLockedChapterUIHandler : MonoBehaviour
{
	public Text ChapterLockedText;
	public Text StarsAmountText;

	protected void OnEnable()
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		int nextChapterToUnlock = campaign.GetNextChapterToUnlockWithStars();

		ChapterLockedText.text = Localizer.text("CHAPTER") + " " + nextChapterToUnlock;
		StarsAmountText.text = GameData.Instance.getStarsCount() + "/" + campaign.GetAmountOfStarsToUnlockChapter(nextChapterToUnlock);
	}
}
