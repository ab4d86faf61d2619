// Stand-in for Unity's Resources API, written from this project's calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Reads EngineHost.ResourcesPath. A data asset (a ScriptableObject, or any type that has a
	// file) is "<path>.json", read with JsonUtility into a new instance; an untyped Load learns the
	// type from the file's "$type" member (a class name). A prefab (GameObject, or an untyped Load
	// with no file) is a blank template object named after the path's last part, unless the host
	// gave one with EngineHost.SetResource; a file whose "$type" (or the type asked for) is a
	// component gives a prefab with that component, filled from the file. Other art types without a
	// file (Sprite, Material, AudioClip, ...) are blank instances named after the path. A loaded
	// asset is kept: loading the same path again gives the same object, like Unity. A file whose "$type" is
	// GameObject is a prefab of several parts: {"$type": "GameObject", "tag": ..., "layer": ..., "active": ..., "components": [{"$type": ...,
	// fields}, ...], "children": [{"name": ..., "components": ..., "children": ...}]}; in a part's fields a string
	// "./" (the prefab) or "./Child/Grandchild" names an object of the prefab, or that object's component of the
	// field's type.
	public sealed class Resources
	{
		// The prefab whose parts are being filled, for "./" references.
		internal static GameObject s_Filling;

		private static readonly Dictionary<string, Object> s_HostAssets = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		private static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();

		private Resources()
		{
		}

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			path = path.Replace('\\', '/').Trim().TrimStart('/');
			Type wanted = systemTypeInstance == typeof(Object) ? null : systemTypeInstance;

			Object given;
			if (s_HostAssets.TryGetValue(path, out given) && given && (wanted == null || wanted.IsInstanceOfType(given)))
			{
				return given;
			}
			string key = path + "|" + (wanted == null ? "" : wanted.FullName);
			Object loaded;
			if (s_Loaded.TryGetValue(key, out loaded) && loaded)
			{
				return loaded;
			}
			loaded = LoadFresh(path, wanted);
			if (loaded != null)
			{
				s_Loaded[key] = loaded;
			}
			return loaded;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// Completes during the next EngineHost.Step.
		public static ResourceRequest LoadAsync(string path)
		{
			return new ResourceRequest(Load(path));
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		internal static void SetAsset(string path, Object asset)
		{
			path = path.Replace('\\', '/').Trim().TrimStart('/');
			s_HostAssets[path] = asset;
		}

		internal static void Clear()
		{
			s_HostAssets.Clear();
			s_Loaded.Clear();
		}

		private static Object LoadFresh(string path, Type wanted)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			string file = FindFile(path + ".json");
			if (file != null)
			{
				string json = File.ReadAllText(file);
				Type type = TypeFromFile(json, wanted);
				if (type == null)
				{
					Debug.LogError("Resources: " + file + " names no known \"$type\" for an untyped load.");
					return null;
				}
				if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
				{
					return FromData(type, json, name);
				}
				if (type == typeof(GameObject))
				{
					GameObject prefab = BlankPrefab(path, name);
					GameObject outer = s_Filling;
					s_Filling = prefab;
					try
					{
						using (System.Text.Json.JsonDocument document = System.Text.Json.JsonDocument.Parse(json))
						{
							FillPrefabPart(prefab, document.RootElement);
						}
					}
					finally
					{
						s_Filling = outer;
					}
					return prefab;
				}
				if (typeof(Component).IsAssignableFrom(type))
				{
					// A prefab whose component of that type holds the file's values.
					GameObject holder = BlankPrefab(path, name);
					Component data = holder.GetComponent(type) ?? holder.AddComponent(type);
					JsonUtility.Overwrite(json, data);
					return wanted == null || wanted == typeof(GameObject) ? (Object)holder : data;
				}
			}

			if (wanted == null || wanted == typeof(GameObject))
			{
				return BlankPrefab(path, name);
			}
			if (typeof(Component).IsAssignableFrom(wanted))
			{
				GameObject prefab = (GameObject)Load(path, typeof(GameObject));
				return prefab.GetComponent(wanted);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(wanted) || wanted.IsAbstract || wanted.GetConstructor(Type.EmptyTypes) == null)
			{
				// A data asset that has no file is missing.
				return null;
			}
			Object art = (Object)Activator.CreateInstance(wanted);
			art.name = name;
			return art;
		}

		// Like Unity, a path names its file whatever the case of its letters ("Config/LiveEvents/HORDE/x" reads
		// Config/LiveEvents/Horde/x.json); null when there is none.
		private static string FindFile(string relativePath)
		{
			string file = Path.Combine(EngineHost.ResourcesPath, relativePath);
			if (File.Exists(file))
			{
				return file;
			}
			string dir = EngineHost.ResourcesPath;
			foreach (string part in relativePath.Split('/'))
			{
				if (!Directory.Exists(dir))
				{
					return null;
				}
				string match = null;
				foreach (string entry in Directory.EnumerateFileSystemEntries(dir))
				{
					if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
					{
						match = entry;
						break;
					}
				}
				if (match == null)
				{
					return null;
				}
				dir = match;
			}
			return File.Exists(dir) ? dir : null;
		}

		private static GameObject BlankPrefab(string path, string name)
		{
			string key = path + "|" + typeof(GameObject).FullName;
			Object cached;
			if (s_Loaded.TryGetValue(key, out cached) && cached)
			{
				return (GameObject)cached;
			}
			GameObject prefab = new GameObject(name, typeof(Transform), 0);
			s_Loaded[key] = prefab;
			return prefab;
		}

		// Adds a prefab part's children first, so that its components' "./" references find them.
		private static void FillPrefabPart(GameObject part, System.Text.Json.JsonElement element)
		{
			System.Text.Json.JsonElement value;
			if (element.TryGetProperty("tag", out value))
			{
				part.tag = value.GetString();
			}
			if (element.TryGetProperty("layer", out value))
			{
				part.layer = value.GetInt32();
			}
			if (element.TryGetProperty("active", out value))
			{
				part.SetActive(value.GetBoolean());
			}
			if (element.TryGetProperty("children", out value))
			{
				foreach (System.Text.Json.JsonElement childElement in value.EnumerateArray())
				{
					GameObject child = new GameObject(childElement.GetProperty("name").GetString(), typeof(Transform), 0);
					child.transform.SetParent(part.transform, false);
					FillPrefabPart(child, childElement);
				}
			}
			if (element.TryGetProperty("components", out value))
			{
				foreach (System.Text.Json.JsonElement componentElement in value.EnumerateArray())
				{
					Type type = FindType(componentElement.GetProperty("$type").GetString());
					Component component = part.GetComponent(type) ?? part.AddComponent(type);
					JsonUtility.Overwrite(componentElement.GetRawText(), component);
					// An engine component's settings are properties (isTrigger, radius, size, ...).
					foreach (System.Text.Json.JsonProperty member in componentElement.EnumerateObject())
					{
						System.Reflection.PropertyInfo property = type.Assembly == typeof(Object).Assembly ? type.GetProperty(member.Name) : null;
						if (property != null && property.CanWrite)
						{
							property.SetValue(component, JsonUtility.ReadMember(member.Value, property.PropertyType));
						}
						// A module's settings (a particle system's "main"): the module writes them through to its component.
						else if (property != null && member.Value.ValueKind == System.Text.Json.JsonValueKind.Object)
						{
							object module = property.GetValue(component);
							foreach (System.Text.Json.JsonProperty setting in member.Value.EnumerateObject())
							{
								System.Reflection.PropertyInfo moduleProperty = module.GetType().GetProperty(setting.Name);
								moduleProperty.SetValue(module, JsonUtility.ReadMember(setting.Value, moduleProperty.PropertyType));
							}
						}
					}
				}
			}
		}

		// "./" or "./Child/Grandchild" in the prefab being filled: that object, its transform or its component of the type.
		internal static Object FindInPrefab(string reference, Type type)
		{
			Transform found = reference == "./" ? s_Filling.transform : s_Filling.transform.FindPath(reference.Substring(2));
			if (found == null || type == typeof(GameObject))
			{
				return found == null ? null : found.gameObject;
			}
			return found.GetComponent(type);
		}

		private static Object FromData(Type type, string json, string name)
		{
			Object asset;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				asset = ScriptableObject.CreateUnawakened(type);
				if (asset == null)
				{
					return null;
				}
				JsonUtility.Overwrite(json, asset);
				asset.name = name;
				EngineHost.AwakenAsset((ScriptableObject)asset);
				return asset;
			}
			asset = (Object)Activator.CreateInstance(type, true);
			JsonUtility.Overwrite(json, asset);
			asset.name = name;
			return asset;
		}

		// The type asked for, or the file's "$type" when it is more precise (or nothing was asked).
		private static Type TypeFromFile(string json, Type wanted)
		{
			string typeName = JsonUtility.ReadTypeMember(json);
			Type named = typeName == null ? null : FindType(typeName);
			// A prefab asked for as a GameObject is made with the component its file names.
			if (named != null && (wanted == null || wanted.IsAssignableFrom(named) || (wanted == typeof(GameObject) && typeof(Component).IsAssignableFrom(named))))
			{
				return named;
			}
			return wanted;
		}

		private static Type FindType(string name)
		{
			Type found;
			if (s_TypesByName.TryGetValue(name, out found))
			{
				return found;
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.FullName == name || t.Name == name) && typeof(Object).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_TypesByName[name] = found;
			return found;
		}
	}
}
