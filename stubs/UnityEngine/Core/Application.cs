// Stand-in for Unity's Application API, written from this project's calls.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		internal static NetworkReachability s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		private static string s_BundleIdentifier = "com.swim.game";

		// The app's id in the stores.
		public static string bundleIdentifier
		{
			get { return s_BundleIdentifier; }
			set { s_BundleIdentifier = value; }
		}

		public static string version
		{
			get { return "1.0"; }
		}

		// Reachable unless a host says otherwise (EngineHost.InternetReachability).
		public static NetworkReachability internetReachability
		{
			get { return s_Reachability; }
		}

		// Nothing is opened: the address is logged.
		// Tells every component the application quits; the host ends when it sees isQuitting.
		public static void Quit()
		{
			isQuitting = true;
			EngineHost.SendApplicationQuit();
		}

		public static bool isQuitting { get; internal set; }

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		// The UNITY_PERSISTENT_DATA_PATH environment variable, or a folder under the user's home
		// (the temporary folder when there is no home); created when missing.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					if (string.IsNullOrEmpty(home))
					{
						home = Path.GetTempPath();
					}
					path = Path.Combine(home, ".swim-unity", "persistent");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
