// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster, written from this project's calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Marks a canvas as taking pointer input; the stand-in sends no pointer events.
	public class GraphicRaycaster : BaseRaycaster
	{
	}
}
