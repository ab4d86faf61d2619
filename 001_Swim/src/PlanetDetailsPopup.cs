using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The details of a selected planet: its name and mission number, the boss of a boss mission, its
/// stars (one per star condition of the mission), the hint preview, and the play button that starts
/// the mission in the "Game" scene.
/// </summary>
public class PlanetDetailsPopup : MonoBehaviour
{
	public Text PlanetNameText;
	public Text MissionNumberText;
	public GameObject BossWrapper;
	public Text BossNameText;
	// StarIndex 0, 1, 2...
	public List<MissionStarUIHandler> Stars;
	public Hints3DPreview HintsPreview;

	private int missionNumber;

	public void SetMission(Mission mission, int missionNumber, BossFightConfig bossFightConfig)
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		this.missionNumber = missionNumber;

		PlanetNameText.text = campaign.GetPlanetName(missionNumber);
		MissionNumberText.text = Localizer.text("MISSION") + " " + missionNumber;
		BossWrapper.SetActive(bossFightConfig != null);
		if (bossFightConfig != null)
		{
			BossNameText.text = campaign.GetBossName(missionNumber, true);
		}

		for (int i = 0; i < Stars.Count; i++)
		{
			StarCondition starCondition = i < mission.starConditionsList.Count ? mission.starConditionsList[i] : null;
			Stars[i].gameObject.SetActive(starCondition != null);
			if (starCondition != null)
			{
				Stars[i].SetStarCondition(starCondition, missionNumber);
			}
		}

		HintsPreview.SetMission(bossFightConfig, campaign.GetRandomMissionHint(missionNumber));
	}

	/// <summary>
	/// The play button: a mission session of the planet's campaign mission in the "Game" scene.
	/// </summary>
	public void PlayClicked()
	{
		GameData.Instance.setSessionDataForLevel(missionNumber - 1, null);
		TransitionManager.Instance.transitionTo("Game");
	}

	public void CloseClicked()
	{
		gameObject.SetActive(false);
	}
}
