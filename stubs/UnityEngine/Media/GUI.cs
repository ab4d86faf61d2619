// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption), written from this project's calls.
namespace UnityEngine
{
	// Used by debug overlays. Nothing is drawn and no control is ever clicked or typed into:
	// buttons answer false, text fields give back the text passed in, scroll views keep their
	// position.
	public class GUI
	{
		public static Color color { get; set; } = Color.white;

		public static Matrix4x4 matrix { get; set; }

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}
	}

	public class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return text;
		}

		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			return text;
		}
	}

	// A width or height option of a layout call; the game passes none.
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}
}
