// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUILayoutOption), written from this project's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	// Used by debug overlays. Nothing is drawn and nothing is typed into: a button answers true
	// once, when drawn after the host pressed it by its label (EngineHost.PressGUIButton), else
	// false; text fields give back the text passed in, scroll views keep their position. The texts
	// of the labels and buttons of the last frame's OnGUI calls are kept for the host to read
	// (EngineHost.GUILabels, EngineHost.GUIButtons).
	public class GUI
	{
		internal static List<string> s_Labels = new List<string>();
		internal static List<string> s_Buttons = new List<string>();
		internal static List<string> s_DrawnLabels = new List<string>();
		internal static List<string> s_DrawnButtons = new List<string>();

		// The frame's OnGUI calls are over: what they drew becomes the last frame's.
		internal static void EndFrame()
		{
			s_Labels = s_DrawnLabels;
			s_Buttons = s_DrawnButtons;
			s_DrawnLabels = new List<string>();
			s_DrawnButtons = new List<string>();
		}

		internal static void Clear()
		{
			s_DrawnLabels.Clear();
			s_DrawnButtons.Clear();
			EndFrame();
		}

		public static Color color { get; set; } = Color.white;

		public static Matrix4x4 matrix { get; set; }

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			s_DrawnLabels.Add(text);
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
		// Labels of the buttons the host has pressed and that were not drawn since.
		internal static readonly List<string> s_Pressed = new List<string>();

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
			GUI.s_DrawnLabels.Add(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.s_DrawnButtons.Add(text);
			return s_Pressed.Remove(text);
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
