// Stand-in for Unity's Object API, written from this project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Base of everything the engine owns. A destroyed object compares equal to null.
	public class Object
	{
		[NonSerialized] private static int s_NextInstanceId = 1;

		[NonSerialized] private readonly int m_InstanceId;
		[NonSerialized] private string m_Name = "";
		// Set when the object is gone (after Destroy at the end of the frame, or DestroyImmediate).
		[NonSerialized] internal bool m_Destroyed;
		// Set by Destroy until the end of the frame.
		[NonSerialized] internal bool m_DestroyPending;
		// Set while its OnDisable/OnDestroy messages run.
		[NonSerialized] internal bool m_Destroying;

		public Object()
		{
			m_InstanceId = s_NextInstanceId++;
		}

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID()
		{
			return m_InstanceId;
		}

		public override string ToString()
		{
			return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.m_Destroyed;
			bool yNull = ReferenceEquals(y, null) || y.m_Destroyed;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.m_Destroyed;
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, false, default(Vector3), default(Quaternion));
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, false, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, false, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Clone(original, parent, worldPositionStays, false, default(Vector3), default(Quaternion));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, true, position, rotation);
		}

		// ---- Destroy ----

		// Like Unity: the object goes at the end of the current frame (the next EngineHost.Step
		// when called between frames).
		public static void Destroy(Object obj)
		{
			if (!obj || obj.m_DestroyPending)
			{
				return;
			}
			obj.m_DestroyPending = true;
			EngineHost.QueueDestroy(obj);
		}

		[Obsolete("use Object.Destroy")]
		public static void DestroyObject(Object obj)
		{
			Destroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!obj)
			{
				return;
			}
			EngineHost.DestroyNow(obj);
		}

		// Keeps the object's root when another scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component component = target as Component;
			if (component != null)
			{
				go = component.gameObject;
			}
			if (go == null)
			{
				return;
			}
			go.transform.Root.gameObject.m_Scene = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
		}

		// ---- Find ----

		// The first active object of the type in the loaded scenes.
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object found in EngineHost.FindLiveObjects(typeof(T)))
			{
				return (T)found;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (Object found in EngineHost.FindLiveObjects(typeof(T)))
			{
				result.Add((T)found);
			}
			return result.ToArray();
		}

		// The array's element type is the one asked for, so callers may cast it (e.g. to GameObject[]).
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>(EngineHost.FindLiveObjects(type));
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				array.SetValue(found[i], i);
			}
			return (Object[])array;
		}
	}
}
