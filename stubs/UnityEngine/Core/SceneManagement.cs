// Stand-in for Unity's UnityEngine.SceneManagement API, written from this project's calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0
	}

	public struct Scene
	{
		internal readonly int m_Handle;
		private readonly string m_Name;

		internal Scene(int handle, string name)
		{
			m_Handle = handle;
			m_Name = name;
		}

		public string name
		{
			get { return m_Name; }
		}
	}

	// Scenes have no files here: a host registers what each scene holds with
	// EngineHost.RegisterScene, and loading a scene runs that (an unknown scene loads empty).
	public static class SceneManager
	{
		internal const int DontDestroyOnLoadHandle = 1;
		private const int FirstSceneHandle = 2;

		private static int s_NextHandle = FirstSceneHandle + 1;
		private static Scene s_Active = new Scene(FirstSceneHandle, "");
		private static string s_Pending;
		internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static int ActiveHandle
		{
			get { return s_Active.m_Handle; }
		}

		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		// Like Unity, the load happens in the next frame: at the start of the next EngineHost.Step.
		public static void LoadScene(string sceneName)
		{
			s_Pending = sceneName;
		}

		internal static void LoadPending()
		{
			if (s_Pending == null)
			{
				return;
			}
			string sceneName = s_Pending;
			s_Pending = null;

			foreach (GameObject root in EngineHost.SceneRoots())
			{
				if (root.m_Scene != DontDestroyOnLoadHandle)
				{
					EngineHost.DestroyNow(root);
				}
			}
			Scene previous = s_Active;
			s_Active = new Scene(s_NextHandle++, sceneName);
			Time.s_LevelLoadTime = Time.s_Time;

			Action build;
			if (s_Builders.TryGetValue(sceneName, out build))
			{
				try
				{
					build();
				}
				catch (Exception e)
				{
					Messages.ReportException(e);
				}
			}
			try
			{
				if (activeSceneChanged != null)
				{
					activeSceneChanged(previous, s_Active);
				}
				if (sceneLoaded != null)
				{
					sceneLoaded(s_Active, LoadSceneMode.Single);
				}
			}
			catch (Exception e)
			{
				Messages.ReportException(e);
			}
		}

		internal static void Clear()
		{
			s_NextHandle = FirstSceneHandle + 1;
			s_Active = new Scene(FirstSceneHandle, "");
			s_Pending = null;
			s_Builders.Clear();
			sceneLoaded = null;
			activeSceneChanged = null;
		}
	}
}
