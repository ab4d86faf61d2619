// Stand-in for Unity's Time API, written from this project's calls.
namespace UnityEngine
{
	// Advanced only by EngineHost.Step: game time is scaled by timeScale, unscaled time is the
	// seconds the host steps. Inside FixedUpdate, time and deltaTime are the fixed step's.
	public static class Time
	{
		internal static float s_Time;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static float s_RealTime;
		internal static float s_FixedTime;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static float s_TimeScale = 1f;
		internal static float s_LevelLoadTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;

		internal static void Clear()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_RealTime = 0f;
			s_FixedTime = 0f;
			s_FixedDeltaTime = 0.02f;
			s_TimeScale = 1f;
			s_LevelLoadTime = 0f;
			s_FrameCount = 0;
			s_InFixedStep = false;
		}

		public static float time
		{
			get { return s_InFixedStep ? s_FixedTime : s_Time; }
		}

		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		// Game time since the last scene load.
		public static float timeSinceLevelLoad
		{
			get { return s_Time - s_LevelLoadTime; }
		}
	}
}
