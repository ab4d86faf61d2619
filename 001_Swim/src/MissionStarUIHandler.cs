/*
 * Shows one star slot of a mission, filled or empty according to saved progress, with the star
 * condition's description.
 */
using Quark.UI.Utils;
using UnityEngine;
using UnityEngine.UI;

public class MissionStarUIHandler : MonoBehaviour
{
	public Text StarConditionText;
	public GameObject CompletedStar;
	public GameObject EmptyStar;
	public int StarIndex;
	
	public void SetStarCondition(StarCondition starCondition, int missionNumber)
	{
		SetStarState(missionNumber);
		// The description is read after setStarConditionValue runs; the text field is optional.
		starCondition.setStarConditionValue();
		if (StarConditionText)
			StarConditionText.text = starCondition.starConditionScript.getDescription();
	}

	public void SetStarState(int missionNumber)
	{
		// Saved star progress is indexed from 0, while mission numbers start at 1.
		int missionIndex = missionNumber - 1;
		bool isStarObtained = GameData.Instance.isMissionStarObtained(missionIndex, StarIndex);
		CompletedStar.SetActive(isStarObtained);
		EmptyStar.SetActive(!isStarObtained);
	}
}
