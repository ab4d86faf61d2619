/*
 * Runs the galaxy map screen. On start it picks a mission and jumps the scroll view, navigation
 * dots and background to that mission's chapter. It then follows the scroll view's events: dots
 * and background change as a chapter change begins, and the header, spaceship and chapter links
 * update once it completes. Selecting a planet opens the details popup, and selecting an
 * unavailable one shows the next-planet hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalaxyMapPanel : MonoBehaviour
{
	public Text ChapterHeaderText;
	public ChaptersScrollView ChaptersScrollView;
	public ChaptersNavigationDots NavigationDots;
	public PlanetDetailsPopup PlanetDetailsPopup;
	public NextPlanetToPlayHint NextPlanetToPlayHint;
	public GalaxySpaceshipUIHandler GalaxySpaceship;
	public ChaptersLinksUIHandler ChaptersLinks;
	public GalaxyBackground GalaxyBackground;

	private void Start()
	{
		GalaxyCampaign galaxyCampaign = GameData.Instance.getCampaign();
		int completedMissionNumber = GameData.Instance.LastMissionNumberPlayedThisSession;

		bool completedCurrentLevelFirstTime = GameData.Instance.CompletedCurrentLevelFirstTime;
		bool conditions = completedCurrentLevelFirstTime == false && completedMissionNumber != -1;
		// The map returns to the mission played this session, unless that mission was just
		// completed for the first time or none was played (-1). In those cases it uses the
		// player's current mission.
		int missionNumber = conditions ? completedMissionNumber : galaxyCampaign.GetPlayerCurrentMissionNumber();

		int planetChapterNumber = GameData.Instance.getCampaign().GetMissionChapterNumber(missionNumber);

		ChaptersLinks.SetMapElementsOffset(ChaptersScrollView.GetMapElementsOffset());
		ChaptersLinks.SetMapSize(ChaptersScrollView.GetMapSize());
		forceSetChapter(planetChapterNumber);
	}

	private void forceSetChapter(int chapterNumber)
	{
		ChaptersScrollView.ForceSetCurrentChapter(chapterNumber);
		NavigationDots.SetChapter(chapterNumber);
		GalaxyBackground.SetChapter(chapterNumber);
	}

	private void OnEnable()
	{
		// These are attached in OnEnable, which Unity calls before Start, so they are in place
		// when Start sets the first chapter.
		ChaptersScrollView.ChapterChanged += onChapterChanged;
		ChaptersScrollView.ChapterGoingToChange += onChapterGoingToChange;
		ChaptersScrollView.PlanetSelected += onPlanetSelected;
		ChaptersScrollView.UnavailablePlanetSelected += onUnavailablePlanetSelected;

		// An analytics event and the user attributes are sent each time the panel is enabled.
		SWRVE.SendEvent("menu.enterGalaxyMap", null);
		SWRVE.SendUserAttributes(false);
	}


	private void showPlanetDetailsPopup(Mission mission, int missionNumber, BossFightConfig bossFightConfig)
	{
		PlanetDetailsPopup.gameObject.SetActive(true);
		PlanetDetailsPopup.SetMission(mission, missionNumber, bossFightConfig);
	}

	private void onPlanetSelected(Mission mission, int missionNumber, BossFightConfig bossFightConfig)
	{
		showPlanetDetailsPopup(mission, missionNumber, bossFightConfig);
	}

	private void onChapterGoingToChange(int chapterNumber)
	{
		// Only the dots and background follow the chapter while it is changing; the header and
		// spaceship wait for onChapterChanged.
		NavigationDots.SetChapter(chapterNumber);
		GalaxyBackground.SetChapter(chapterNumber);
	}

	private void onChapterChanged(int chapterNumber)
	{
		GalaxyCampaign galaxyCampaign = GameData.Instance.getCampaign();
		ChapterHeaderText.text = Localizer.text("CHAPTER") + " " + chapterNumber;
		// The scale is reset and any running tween stopped, so repeated punches start from normal
		// size instead of stacking.
		ChapterHeaderText.transform.localScale = Vector3.one;
		iTween.Stop(ChapterHeaderText.gameObject);
		iTween.PunchScale(ChapterHeaderText.gameObject, new Vector3(.2f, .2f, .2f), .25f);
		// The ship sits on the player's current mission planet whatever chapter is shown;
		// ForceSetPosition hides it when that position is the zero vector.
		GalaxySpaceship.ForceSetPosition(ChaptersScrollView.Get3DPlanetPosition(galaxyCampaign.GetPlayerCurrentMissionNumber()));
		ChaptersLinks.SetLinksPositions(chapterNumber);
	}

	private void onUnavailablePlanetSelected()
	{
		NextPlanetToPlayHint.Show();
	}

	public void SetSimplifiedApperance()
	{
		ChaptersScrollView.SetSimplifiedApperance();
		ChaptersLinks.SetSimplifiedApperance();
		GalaxySpaceship.gameObject.SetActive(false);
	}
}
