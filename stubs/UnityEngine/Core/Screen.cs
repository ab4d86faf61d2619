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
		private static ScreenOrientation s_Orientation = ScreenOrientation.Portrait;

		internal static void Clear()
		{
			s_Width = 1080;
			s_Height = 1920;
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

		public static ScreenOrientation orientation
		{
			get { return s_Orientation; }
			set { s_Orientation = value; }
		}
	}
}
