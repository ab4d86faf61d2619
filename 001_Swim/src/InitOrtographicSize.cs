/*
 * Sets the attached camera's orthographic size once at start from the screen's aspect ratio.
 */
using UnityEngine;

public class InitOrtographicSize : MonoBehaviour
{
	public void Start()
	{
		// For 1920x1080 this gives about 17.78; the float cast avoids integer division.
		GetComponent<Camera>().orthographicSize = Screen.width / (float)Screen.height * 10f;
	}
}
