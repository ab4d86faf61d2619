// Stand-in for Unity's Shader, written from this project's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps the global shader values set on it; nothing is drawn.
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
		private static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();
		private static readonly Dictionary<int, Color> globalColors = new Dictionary<int, Color>();
		private static readonly Dictionary<int, Vector4> globalVectors = new Dictionary<int, Vector4>();

		// One id per property name, the same for the whole run.
		public static int PropertyToID(string name)
		{
			int id;
			if (!propertyIds.TryGetValue(name, out id))
			{
				id = propertyIds.Count + 1;
				propertyIds.Add(name, id);
			}
			return id;
		}

		public static void SetGlobalFloat(string name, float value)
		{
			globalFloats[PropertyToID(name)] = value;
		}

		public static void SetGlobalColor(string name, Color value)
		{
			globalColors[PropertyToID(name)] = value;
		}

		public static void SetGlobalVector(string name, Vector4 value)
		{
			globalVectors[PropertyToID(name)] = value;
		}
	}
}
