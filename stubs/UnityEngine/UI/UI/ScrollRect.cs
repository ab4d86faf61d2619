// Stand-in for Unity's UnityEngine.UI.ScrollRect, written from this project's calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Keeps the scroll state set on it; nothing is laid out or drawn.
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }

		public bool horizontal { get; set; } = true;

		public float horizontalNormalizedPosition { get; set; }

		public float verticalNormalizedPosition { get; set; }
	}
}
