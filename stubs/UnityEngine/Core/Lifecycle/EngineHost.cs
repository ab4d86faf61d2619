// Stand-in for the Unity player loop, written from this project's calls: the host API that a
// test or the start program uses to play Unity's part.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Keeps the objects of the scenes and runs frames.
	//
	// One Step(seconds) is one frame, in Unity's order: a scene load asked for earlier, async
	// operations asked for earlier complete, Time advances, Start (components not started yet),
	// fixed steps (FixedUpdate, trigger/collision messages, WaitForFixedUpdate) as many as the
	// scaled time allows, Update, coroutines and Invoke calls that are due, LateUpdate, OnGUI,
	// WaitForEndOfFrame, then the objects given to Destroy go.
	public static class EngineHost
	{
		private static readonly List<GameObject> s_Roots = new List<GameObject>();
		private static readonly List<Component> s_Components = new List<Component>();
		private static readonly List<Object> s_PendingDestroy = new List<Object>();
		private static readonly List<AsyncOperation> s_PendingOperations = new List<AsyncOperation>();
		private static float s_FixedAccumulator;
		private static bool s_InFrame;
		// Destroyed components leave s_Components at the end of the frame, all at once.
		private static bool s_RemovedComponents;
		private static string s_ResourcesPath;

		// The folder Resources.Load reads; defaults to the UNITY_RESOURCES_PATH environment variable.
		public static string ResourcesPath
		{
			get
			{
				if (s_ResourcesPath == null)
				{
					s_ResourcesPath = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? "Resources";
				}
				return s_ResourcesPath;
			}
			set { s_ResourcesPath = value; }
		}

		// When set, an exception thrown by game code inside a message, coroutine or event leaves
		// Step (tests); otherwise it is logged and the frame goes on, like Unity.
		public static bool RethrowExceptions { get; set; }

		// Runs one frame that lasts the given seconds (unscaled).
		public static void Step(float seconds)
		{
			if (s_InFrame)
			{
				throw new InvalidOperationException("EngineHost.Step was called from inside a frame.");
			}
			if (seconds < 0f)
			{
				seconds = 0f;
			}
			s_InFrame = true;
			try
			{
				ProcessDestroys();
				SceneManager.LoadPending();
				CompleteAsyncOperations();

				Time.s_FrameCount++;
				Time.s_UnscaledDeltaTime = seconds;
				Time.s_DeltaTime = seconds * Time.s_TimeScale;
				Time.s_Time += Time.s_DeltaTime;
				Time.s_RealTime += seconds;

				RunStarts();

				s_FixedAccumulator += Time.s_DeltaTime;
				float fixedStep = Time.s_FixedDeltaTime;
				while (s_FixedAccumulator >= fixedStep * 0.9999f)
				{
					s_FixedAccumulator -= fixedStep;
					Time.s_FixedTime += fixedStep;
					Time.s_InFixedStep = true;
					try
					{
						Broadcast("FixedUpdate");
						Physics.Simulate();
					}
					finally
					{
						Time.s_InFixedStep = false;
					}
					Coroutines.s_FixedStepCount++;
					Coroutines.ResumeAfterFixedStep();
				}
				if (s_FixedAccumulator < 0f)
				{
					s_FixedAccumulator = 0f;
				}

				Broadcast("Update");
				Coroutines.ResumeAfterUpdate();
				Broadcast("LateUpdate");
				Broadcast("OnGUI");
				GUI.EndFrame();
				Coroutines.ResumeEndOfFrame();
				ProcessDestroys();
				Input.EndFrame();
			}
			finally
			{
				s_InFrame = false;
			}
		}

		// Destroys every object and clears scenes, time, input, physics settings, loaded
		// resources and registered scenes, so a test starts clean.
		public static void Reset()
		{
			s_InFrame = true;
			try
			{
				foreach (GameObject root in s_Roots.ToArray())
				{
					DestroyNow(root);
				}
			}
			finally
			{
				s_InFrame = false;
			}
			s_Roots.Clear();
			s_Components.Clear();
			s_PendingDestroy.Clear();
			s_PendingOperations.Clear();
			s_FixedAccumulator = 0f;
			Coroutines.Clear();
			Time.Clear();
			SceneManager.Clear();
			Resources.Clear();
			Physics.Clear();
			Input.Clear();
			GUILayout.s_Pressed.Clear();
			GUI.Clear();
			Screen.Clear();
			Application.s_Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.isQuitting = false;
		}

		// What a scene holds: build creates its objects when SceneManager.LoadScene(name) loads it.
		public static void RegisterScene(string name, Action build)
		{
			SceneManager.s_Builders[name] = build;
		}

		// A template object outside the scenes, like a prefab: it runs no lifecycle and is not
		// found by Find; Instantiate makes live copies of it with its components and children.
		public static GameObject CreatePrefab(string name)
		{
			return new GameObject(name, typeof(Transform), 0);
		}

		// Sets a listener on the event as the scene or prefab would (Unity's persistent listener): call is a public
		// method of a UnityEngine.Object. Instantiate keeps it, pointed at the copy's matching object.
		public static void AddPersistentListener(Events.UnityEventBase unityEvent, Events.UnityAction call)
		{
			unityEvent.AddPersistentCall(call, null, null);
		}

		// The same with the argument the call is given (Unity's bool, int, string or object listener).
		public static void AddPersistentListener<T>(Events.UnityEventBase unityEvent, Events.UnityAction<T> call, T argument)
		{
			unityEvent.AddPersistentCall(call, typeof(T), argument);
		}

		// What Resources.Load answers for that path (e.g. a prefab made with CreatePrefab).
		public static void SetResource(string path, Object asset)
		{
			Resources.SetAsset(path, asset);
		}

		// OnApplicationPause(paused) to every active component, as when the app goes to the background.
		public static void SendApplicationPause(bool paused)
		{
			foreach (Component c in LiveComponents())
			{
				Messages.Send(c, "OnApplicationPause", paused, typeof(bool));
			}
		}

		// OnApplicationQuit to every active component.
		public static void SendApplicationQuit()
		{
			foreach (Component c in LiveComponents())
			{
				Messages.Send(c, "OnApplicationQuit");
			}
		}

		// ---- input and device state the host may set ----

		public static void SetScreenSize(int width, int height)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
		}

		public static void SetScreenDpi(float dpi)
		{
			Screen.s_Dpi = dpi;
		}

		public static NetworkReachability InternetReachability
		{
			get { return Application.s_Reachability; }
			set { Application.s_Reachability = value; }
		}

		// Touches for the next frames, until set again.
		public static void SetTouches(params Touch[] touches)
		{
			Input.s_Touches = touches ?? new Touch[0];
		}

		public static void SetMousePosition(Vector3 position)
		{
			Input.s_MousePosition = position;
		}

		// Pressing or releasing: GetMouseButtonDown/Up answer true during the next frame.
		public static void SetMouseButton(int button, bool pressed)
		{
			Input.SetMouseButton(button, pressed);
		}

		// Pressing or releasing: GetKeyDown/Up answer true during the next frame.
		public static void SetKey(KeyCode key, bool pressed)
		{
			Input.SetKey(key, pressed);
		}

		// A click on the OnGUI button with this label: the next GUILayout.Button drawn with it answers true.
		public static void PressGUIButton(string text)
		{
			GUILayout.s_Pressed.Add(text);
		}

		// The texts of the labels and of the buttons that OnGUI drew in the last frame, in drawing order.
		public static IList<string> GUILabels
		{
			get { return GUI.s_Labels.AsReadOnly(); }
		}

		public static IList<string> GUIButtons
		{
			get { return GUI.s_Buttons.AsReadOnly(); }
		}

		public static void SetAxis(string axisName, float value)
		{
			Input.s_Axes[axisName] = value;
		}

		// ---- object registry (used by the engine stand-in) ----

		internal static bool InFrame
		{
			get { return s_InFrame; }
		}

		internal static void AddRoot(GameObject go)
		{
			if (!s_Roots.Contains(go))
			{
				s_Roots.Add(go);
			}
		}

		internal static void RemoveRoot(GameObject go)
		{
			s_Roots.Remove(go);
		}

		internal static GameObject[] SceneRoots()
		{
			return s_Roots.ToArray();
		}

		internal static void Register(Component component)
		{
			s_Components.Add(component);
			Collider collider = component as Collider;
			if (collider != null)
			{
				Physics.Register(collider);
			}
		}

		internal static Component CreateComponentInstance(Type type)
		{
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				throw new ArgumentException("Cannot add a component of type " + type + ".");
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			JsonUtility.FillSerializedDefaults(component, 0);
			return component;
		}

		// AddComponent<RectTransform>() on a plain object: the new transform takes over the
		// old one's place, values, parent and children.
		internal static Transform ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.m_Transform;
			Transform t = (Transform)CreateComponentInstance(type);
			t.m_GameObject = go;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
			{
				List<Transform> siblings = old.m_Parent.m_Children;
				siblings[siblings.IndexOf(old)] = t;
			}
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = t;
				t.m_Children.Add(child);
			}
			old.m_Children.Clear();
			t.localPosition = old.localPosition;
			go.m_Components[0] = t;
			go.m_Transform = t;
			old.m_Destroyed = true;
			s_RemovedComponents = true;
			Register(t);
			return t;
		}

		// Every object in the loaded scenes that is active in the hierarchy, parents first.
		internal static List<GameObject> LiveGameObjects()
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject root in s_Roots.ToArray())
			{
				CollectLive(root, result);
			}
			return result;
		}

		private static void CollectLive(GameObject go, List<GameObject> result)
		{
			if (go.m_Destroyed || !go.activeSelf)
			{
				return;
			}
			result.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				CollectLive(child.m_GameObject, result);
			}
		}

		private static List<Component> LiveComponents()
		{
			List<Component> result = new List<Component>();
			foreach (GameObject go in LiveGameObjects())
			{
				go.CollectComponents(result);
			}
			return result;
		}

		// For FindObjectOfType(s): active objects of the loaded scenes.
		internal static IEnumerable<Object> FindLiveObjects(Type type)
		{
			List<Object> result = new List<Object>();
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				result.AddRange(LiveGameObjects().ToArray());
			}
			else if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
			{
				foreach (Component c in LiveComponents())
				{
					if (type.IsInstanceOfType(c))
					{
						result.Add(c);
					}
				}
			}
			return result;
		}

		// ---- lifecycle ----

		// Awake (once) and OnEnable for a component of an object that is live.
		internal static void Awaken(Component c)
		{
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				Messages.Send(c, "Awake");
			}
			if (!c.m_Destroyed && !c.m_Destroying && c.IsEnabledForLifecycle && !c.m_EnabledCalled && c.m_GameObject.IsLive)
			{
				c.m_EnabledCalled = true;
				Messages.Send(c, "OnEnable");
			}
		}

		// The object became live: its components and its active children wake up.
		internal static void Activate(GameObject go)
		{
			if (!go.IsLive)
			{
				return;
			}
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!go.IsLive)
				{
					return;
				}
				if (!c.m_Destroyed)
				{
					Awaken(c);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.activeSelf)
				{
					Activate(child.m_GameObject);
				}
			}
		}

		// The object stopped being live: OnDisable, and its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_EnabledCalled)
				{
					c.m_EnabledCalled = false;
					Messages.Send(c, "OnDisable");
				}
				MonoBehaviour behaviour = c as MonoBehaviour;
				if (behaviour != null)
				{
					Coroutines.StopAll(behaviour);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				Deactivate(child.m_GameObject);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.IsLive)
			{
				return;
			}
			if (b.enabled)
			{
				Awaken(b);
			}
			else if (b.m_EnabledCalled)
			{
				b.m_EnabledCalled = false;
				Messages.Send(b, "OnDisable");
			}
		}

		// For ScriptableObjects: Awake and OnEnable when created.
		internal static void AwakenAsset(ScriptableObject asset)
		{
			Messages.Send(asset, "Awake");
			Messages.Send(asset, "OnEnable");
		}

		private static void RunStarts()
		{
			foreach (Component c in s_Components.ToArray())
			{
				if (!c.m_Started && !c.m_Destroyed && c.m_EnabledCalled && c.m_GameObject.IsLive)
				{
					c.m_Started = true;
					Messages.Send(c, "Start");
				}
			}
		}

		// Update, LateUpdate or FixedUpdate to the started, enabled components of live objects.
		private static void Broadcast(string message)
		{
			foreach (Component c in s_Components.ToArray())
			{
				if (c.m_Started && !c.m_Destroyed && c.m_EnabledCalled && c.IsEnabledForLifecycle && c.m_GameObject.IsLive)
				{
					Messages.Send(c, message);
				}
			}
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj)
		{
			s_PendingDestroy.Add(obj);
		}

		private static void ProcessDestroys()
		{
			while (s_PendingDestroy.Count > 0)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object obj in batch)
				{
					DestroyNow(obj);
				}
			}
			if (s_RemovedComponents)
			{
				s_RemovedComponents = false;
				s_Components.RemoveAll(c => c.m_Destroyed);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed || obj.m_Destroying)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Transform transform = obj as Transform;
			if (transform != null)
			{
				Debug.LogError("Can't destroy Transform component of '" + transform.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			Component component = obj as Component;
			if (component != null)
			{
				component.m_Destroying = true;
				SendDestroyMessages(component);
				component.m_GameObject.m_Components.Remove(component);
				MarkDestroyed(component);
				return;
			}
			obj.m_Destroying = true;
			if (obj is ScriptableObject)
			{
				Messages.Send(obj, "OnDisable");
				Messages.Send(obj, "OnDestroy");
			}
			obj.m_Destroyed = true;
		}

		private static void DestroyGameObject(GameObject go)
		{
			MarkDestroying(go);
			SendDestroyMessages(go);
			Transform t = go.m_Transform;
			if (t.m_Parent != null)
			{
				t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
			}
			else
			{
				s_Roots.Remove(go);
			}
			MarkDestroyed(go);
		}

		private static void MarkDestroying(GameObject go)
		{
			go.m_Destroying = true;
			foreach (Component c in go.m_Components)
			{
				c.m_Destroying = true;
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				MarkDestroying(child.m_GameObject);
			}
		}

		private static void SendDestroyMessages(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				SendDestroyMessages(c);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				SendDestroyMessages(child.m_GameObject);
			}
		}

		private static void SendDestroyMessages(Component c)
		{
			MonoBehaviour behaviour = c as MonoBehaviour;
			if (behaviour != null)
			{
				Coroutines.Forget(behaviour);
			}
			if (c.m_EnabledCalled)
			{
				c.m_EnabledCalled = false;
				Messages.Send(c, "OnDisable");
			}
			if (c.m_Awoken)
			{
				Messages.Send(c, "OnDestroy");
			}
		}

		private static void MarkDestroyed(GameObject go)
		{
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				MarkDestroyed(child.m_GameObject);
			}
			foreach (Component c in go.m_Components)
			{
				MarkDestroyed(c);
			}
			go.m_Destroyed = true;
		}

		private static void MarkDestroyed(Component c)
		{
			c.m_Destroyed = true;
			s_RemovedComponents = true;
			MonoBehaviour behaviour = c as MonoBehaviour;
			if (behaviour != null)
			{
				Coroutines.Forget(behaviour);
			}
		}

		// ---- async operations ----

		internal static void QueueAsyncOperation(AsyncOperation operation)
		{
			s_PendingOperations.Add(operation);
		}

		private static void CompleteAsyncOperations()
		{
			AsyncOperation[] batch = s_PendingOperations.ToArray();
			s_PendingOperations.Clear();
			foreach (AsyncOperation operation in batch)
			{
				operation.Complete();
			}
		}
	}
}
