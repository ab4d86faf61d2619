// Stand-in for Unity's Input API (Input, Touch, TouchPhase, KeyCode), written from this project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		A = 97,
		D = 100,
		P = 112,
		S = 115
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1
	}

	public struct Touch
	{
		public int fingerId { get; set; }

		public TouchPhase phase { get; set; }

		public Vector2 position { get; set; }
	}

	// Nothing is pressed or touched unless the host says so (EngineHost.SetKey, SetTouches, ...).
	// A press or release set between two frames is seen by GetKeyDown/Up (GetMouseButtonDown/Up)
	// during the next frame only.
	public static class Input
	{
		internal static Touch[] s_Touches = new Touch[0];
		internal static Vector3 s_MousePosition;
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		private static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		private static readonly HashSet<int> s_ButtonsHeld = new HashSet<int>();
		private static readonly HashSet<int> s_ButtonsDown = new HashSet<int>();
		private static readonly HashSet<int> s_ButtonsUp = new HashSet<int>();
		private static bool s_MultiTouchEnabled = true;

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return s_Touches[index];
		}

		public static bool multiTouchEnabled
		{
			get { return s_MultiTouchEnabled; }
			// The value is only stored; touchCount and GetTouch ignore it, whereas Unity reports
			// at most one touch when it is off.
			set { s_MultiTouchEnabled = value; }
		}

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static float GetAxis(string axisName)
		{
			float value;
			// An axis that was never set reads 0 in this stub, while Unity throws for an axis that
			// is not set up in its input settings.
			return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_KeysUp.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return s_ButtonsHeld.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_ButtonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_ButtonsUp.Contains(button);
		}

		internal static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && s_KeysHeld.Add(key))
			{
				s_KeysDown.Add(key);
			}
			else if (!pressed && s_KeysHeld.Remove(key))
			{
				s_KeysUp.Add(key);
			}
		}

		internal static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && s_ButtonsHeld.Add(button))
			{
				s_ButtonsDown.Add(button);
			}
			else if (!pressed && s_ButtonsHeld.Remove(button))
			{
				s_ButtonsUp.Add(button);
			}
		}

		// The presses and releases of the frame that just ended are over.
		internal static void EndFrame()
		{
			s_KeysDown.Clear();
			s_KeysUp.Clear();
			s_ButtonsDown.Clear();
			s_ButtonsUp.Clear();
		}

		internal static void Clear()
		{
			EndFrame();
			s_KeysHeld.Clear();
			s_ButtonsHeld.Clear();
			s_Touches = new Touch[0];
			s_MousePosition = default(Vector3);
			s_Axes.Clear();
			s_MultiTouchEnabled = true;
		}
	}
}
