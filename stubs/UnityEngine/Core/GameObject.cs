// Stand-in for Unity's GameObject API, written from this project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Components in the order they were added; the first one is always the Transform.
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] private int m_Layer;
		[NonSerialized] internal string m_Tag = "Untagged";
		// The scene a root object belongs to (children follow their root); 0 for a template
		// (a prefab or a loaded resource) that is in no scene and runs no lifecycle.
		[NonSerialized] internal int m_Scene;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, typeof(Transform), SceneManagement.SceneManager.ActiveHandle)
		{
		}

		// transformType is Transform or RectTransform; scene 0 makes a template outside the scenes.
		internal GameObject(string name, Type transformType, int scene)
		{
			this.name = name;
			m_Scene = scene;
			Transform t = (Transform)EngineHost.CreateComponentInstance(transformType);
			t.m_GameObject = this;
			m_Transform = t;
			m_Components.Add(t);
			if (scene != 0)
			{
				EngineHost.AddRoot(this);
			}
			EngineHost.Register(t);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		[Obsolete("use SetActive and activeSelf")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is kept as the layer in this stub, while Unity accepts only layers 0 to 31
			// and logs an error for any other value.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is taken as a tag here, whereas Unity throws when the tag is not defined
			// in its tag list.
			set { m_Tag = value; }
		}

		public bool CompareTag(string tag)
		{
			// A tag that is not defined just gives false in this stub; Unity logs an error for it.
			return m_Tag == tag;
		}

		// Activating runs Awake and OnEnable on the object and its active children; deactivating
		// runs OnDisable and stops their coroutines.
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
			{
				return;
			}
			bool wasLive = IsLive;
			m_ActiveSelf = value;
			bool isLive = IsLive;
			if (!wasLive && isLive)
			{
				EngineHost.Activate(this);
			}
			else if (wasLive && !isLive)
			{
				EngineHost.Deactivate(this);
			}
		}

		// Active in the hierarchy, in a scene, and not destroyed: its components run.
		internal bool IsLive
		{
			get { return !m_Destroyed && m_Transform.Root.m_GameObject.m_Scene != 0 && activeInHierarchy; }
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			foreach (object attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type required = ((RequireComponent)attribute).m_Type0;
				if (required != null && GetComponent(required) == null)
				{
					AddComponent(required);
				}
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type.IsInstanceOfType(m_Transform))
				{
					return m_Transform;
				}
				return EngineHost.ReplaceTransform(this, type);
			}
			Component component = EngineHost.CreateComponentInstance(type);
			component.m_GameObject = this;
			m_Components.Add(component);
			EngineHost.Register(component);
			if (IsLive)
			{
				EngineHost.Awaken(component);
			}
			return component;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			CollectComponents(result);
			return result.ToArray();
		}

		// Searches this object and then its children, depth first; only active objects.
		public T GetComponentInChildren<T>()
		{
			return FindInChildren<T>(this, false);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!go.activeInHierarchy)
				{
					continue;
				}
				T found = go.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInChildren(this, includeInactive, result);
			return result.ToArray();
		}

		internal void CollectComponents<T>(List<T> result)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && c is T)
				{
					result.Add((T)(object)c);
				}
			}
		}

		private static T FindInChildren<T>(GameObject go, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return default(T);
			}
			T found = go.GetComponent<T>();
			if (found != null)
			{
				return found;
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				found = FindInChildren<T>(child.m_GameObject, includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			go.CollectComponents(result);
			foreach (Transform child in go.m_Transform.m_Children)
			{
				CollectInChildren(child.m_GameObject, includeInactive, result);
			}
		}

		// ---- find ----

		// An active object in the loaded scenes by name, or by path ("Parent/Child") from a root.
		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				string first = path;
				string rest = null;
				int slash = path.IndexOf('/');
				if (slash >= 0)
				{
					first = path.Substring(0, slash);
					rest = path.Substring(slash + 1);
				}
				foreach (GameObject root in EngineHost.SceneRoots())
				{
					if (root.name != first || !root.activeInHierarchy)
					{
						continue;
					}
					Transform found = rest == null ? root.m_Transform : root.m_Transform.FindPath(rest);
					if (found != null && found.m_GameObject.activeInHierarchy)
					{
						return found.m_GameObject;
					}
				}
				return null;
			}
			foreach (GameObject go in EngineHost.LiveGameObjects())
			{
				if (go.name == name)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (GameObject go in EngineHost.LiveGameObjects())
			{
				if (go.m_Tag == tag)
				{
					return go;
				}
			}
			return null;
		}
	}
}
