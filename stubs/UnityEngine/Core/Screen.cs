// Stand-in for Unity's Screen API, written from this project's calls.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait = 1
	}

	// A portrait phone screen of 1080 x 1920 pixels unless the host sets another size
	// (EngineHost.SetScreenSize).
	public static class Screen
	{
		internal static int s_Width = 1080;
		internal static int s_Height = 1920;
		internal static float s_Dpi;
		private static ScreenOrientation s_Orientation = ScreenOrientation.Portrait;

		internal static void Clear()
		{
			s_Width = 1080;
			s_Height = 1920;
			s_Dpi = 0f;
			s_Orientation = ScreenOrientation.Portrait;
		}

		public static int width
		{
			get { return s_Width; }
		}

		public static int height
		{
			get { return s_Height; }
		}

		// The screen's density in dots per inch; 0 when it is not known, as Unity reports on a
		// device that does not tell it. The host may set it (EngineHost.SetScreenDpi).
		public static float dpi
		{
			get { return s_Dpi; }
		}

		public static ScreenOrientation orientation
		{
			get { return s_Orientation; }
			set { s_Orientation = value; }
		}
	}
}
