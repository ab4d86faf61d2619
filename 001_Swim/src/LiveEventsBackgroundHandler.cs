/*
 * Hides the no-leaderboards camera object on start. SetObjectActive toggles any object and ignores
 * a null one.
 */
using UnityEngine;

public class LiveEventsBackgroundHandler : MonoBehaviour
{
	public GameObject NoLeaderboardsCameraObject;

	public GameObject EnvironmentSceneRoot;

	private void Start()
	{
		HideAllObjects();
	}

	private void HideAllObjects()
	{
		SetObjectActive(NoLeaderboardsCameraObject, false);
	}

	public void SetObjectActive(GameObject Obj, bool Set)
	{
		if (Obj != null)
		{
			Obj.SetActive(Set);
		}
	}
}
