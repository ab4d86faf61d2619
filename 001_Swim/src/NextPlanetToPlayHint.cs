using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hint shown when an unavailable planet is tapped: which mission to play next. It hides
/// itself after ShowSeconds.
/// </summary>
public class NextPlanetToPlayHint : MonoBehaviour
{
	public Text HintText;
	public float ShowSeconds = 2f;

	public void Show()
	{
		HintText.text = Localizer.text("PLAY_MISSION") + " " + GameData.Instance.getCampaign().GetPlayerCurrentMissionNumber();
		gameObject.SetActive(true);
		// A new tap shows it for ShowSeconds again.
		StopAllCoroutines();
		StartCoroutine(hideAfterDelay());
	}

	private IEnumerator hideAfterDelay()
	{
		yield return new WaitForSeconds(ShowSeconds);
		gameObject.SetActive(false);
	}
}
