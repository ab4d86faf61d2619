// Stand-in for Unity's Debug API, written from this project's calls.
using System;

namespace UnityEngine
{
	// Logs to standard output; warnings, errors and exceptions are marked as such.
	public static class Debug
	{
		// A development build: the game's debug-only paths are on.
		public static bool isDebugBuild
		{
			get { return true; }
		}

		public static void Log(object message)
		{
			Console.Out.WriteLine(Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("[Warning] " + Text(message));
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("[Error] " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			Console.Out.WriteLine("[Exception] " + exception);
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
