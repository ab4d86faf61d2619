using UnityEngine;

/// <summary>
/// The tutorial's pointing hand: handRoot is the hand shown, placed at a position plus handOffset.
/// </summary>
public class TutorialHandHandler : MonoBehaviour
{
	public GameObject handRoot;
	public Vector3 handOffset;

	public void setWorldPosition(Vector3 position)
	{
		handRoot.transform.position = position + handOffset;
	}
}
