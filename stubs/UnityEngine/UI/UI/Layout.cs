// Stand-in for Unity's UnityEngine.UI layout components (LayoutGroup, GridLayoutGroup, ContentSizeFitter), written from this project's calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Keeps its settings; children are not laid out.
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		private RectOffset paddingValue = new RectOffset();

		public RectOffset padding
		{
			get { return paddingValue; }
			set { paddingValue = value; }
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

		public Vector2 spacing { get; set; }

		public int constraintCount { get; set; } = 2;
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour
	{
	}
}
