/*
 * Serialized list of background handlers for other components to choose from.
 */
using UnityEngine;

public class LiveEventsAllBackgroundsHandler : MonoBehaviour
{
	public LiveEventsBackgroundHandler[] Backgrounds;
}
