// Stand-in for Unity's GUIStyle, GUIStyleState, FontStyle and TextAnchor, written from this project's calls.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	// Keeps the look set on it; nothing is drawn.
	public sealed class GUIStyle
	{
		private GUIStyleState normalValue = new GUIStyleState();

		public GUIStyleState normal
		{
			get { return normalValue; }
			set { normalValue = value; }
		}

		public TextAnchor alignment { get; set; }

		public FontStyle fontStyle { get; set; }

		public int fontSize { get; set; }

		public float fixedWidth { get; set; }
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}
}
