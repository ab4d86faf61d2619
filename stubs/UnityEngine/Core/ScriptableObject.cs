// Stand-in for Unity's ScriptableObject API, written from this project's calls.
using System;

namespace UnityEngine
{
	// A data object outside the scenes. Awake and OnEnable run when it is created, like Unity.
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = CreateUnawakened(type);
			if (instance != null)
			{
				EngineHost.AwakenAsset(instance);
			}
			return instance;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		// Before its fields are filled (by Resources or Instantiate), without the messages.
		internal static ScriptableObject CreateUnawakened(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + type + " couldn't be created because it is not a ScriptableObject type.");
				return null;
			}
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = "";
			JsonUtility.FillSerializedDefaults(instance, 0);
			return instance;
		}
	}
}
