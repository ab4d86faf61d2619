// Stand-in for Unity's Object.Instantiate, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// Copies an object the way Instantiate does. A GameObject is copied with its components and
	// children; component fields are copied by Unity's serializer rules (public and
	// [SerializeField] fields of serializable types; for the engine's own components, all their
	// state). References to objects inside the copied hierarchy point to the copies; references
	// to anything else are kept; lists, arrays and [Serializable] classes are copied deeply.
	// The copy wakes up (Awake, OnEnable) once it is complete and placed, if it is active.
	internal static class Cloner
	{
		private const int MaxDepth = 10;

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

			GameObject sourceObject = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null)
			{
				sourceObject = sourceComponent.m_GameObject;
			}
			if (sourceObject == null)
			{
				return CloneAsset(original, map);
			}

			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CopyStructure(sourceObject, map, pairs);
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map, 0);
			}
			copy.name = sourceObject.name + "(Clone)";

			Transform source = sourceObject.m_Transform;
			Transform t = copy.m_Transform;
			if (parent != null && !parent.m_Destroyed)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
				if (placed)
				{
					t.position = position;
					t.rotation = rotation;
				}
				else if (worldPositionStays)
				{
					Vector3 parentScale = parent.lossyScale;
					Vector3 scale = source.lossyScale;
					t.rotation = source.rotation;
					t.localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
					t.position = source.position;
				}
			}
			else
			{
				copy.m_Scene = SceneManagement.SceneManager.ActiveHandle;
				EngineHost.AddRoot(copy);
				t.position = placed ? position : source.position;
				t.rotation = placed ? rotation : source.rotation;
				t.localScale = source.lossyScale;
			}

			if (copy.IsLive)
			{
				EngineHost.Activate(copy);
			}
			return (Object)map[original];
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		// The objects and components, without their field values, outside the scenes for now.
		private static GameObject CopyStructure(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.name, source.m_Transform.GetType(), 0);
			copy.m_ActiveSelf = source.m_ActiveSelf;
			copy.layer = source.layer;
			copy.m_Tag = source.m_Tag;
			map[source] = copy;
			map[source.m_Transform] = copy.m_Transform;
			pairs.Add(new KeyValuePair<Component, Component>(source.m_Transform, copy.m_Transform));

			foreach (Component c in source.m_Components)
			{
				if (c == source.m_Transform || c.m_Destroyed)
				{
					continue;
				}
				Component cc = EngineHost.CreateComponentInstance(c.GetType());
				cc.m_GameObject = copy;
				copy.m_Components.Add(cc);
				EngineHost.Register(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in source.m_Transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed)
				{
					continue;
				}
				GameObject childCopy = CopyStructure(child.m_GameObject, map, pairs);
				childCopy.m_Transform.m_Parent = copy.m_Transform;
				copy.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return copy;
		}

		// A ScriptableObject or an art object: a copy of its fields.
		private static Object CloneAsset(Object original, Dictionary<object, object> map)
		{
			Object copy = (Object)JsonUtility.NewInstance(original.GetType());
			map[original] = copy;
			CopyFields(original, copy, map, 0);
			copy.name = original.name + "(Clone)";
			ScriptableObject asset = copy as ScriptableObject;
			if (asset != null)
			{
				EngineHost.AwakenAsset(asset);
			}
			return copy;
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || f.IsInitOnly || IsDelegateLike(f.FieldType))
					{
						continue;
					}
					if (!engine && !t.IsValueType)
					{
						if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0)
						{
							continue;
						}
						if (!JsonUtility.IsSerializableType(f.FieldType, 0))
						{
							continue;
						}
					}
					f.SetValue(target, Copy(f.GetValue(source), map, depth + 1));
				}
			}
		}

		private static bool IsDelegateLike(Type type)
		{
			if (typeof(Delegate).IsAssignableFrom(type))
			{
				return true;
			}
			Type element = JsonUtility.ElementType(type);
			return element != null && typeof(Delegate).IsAssignableFrom(element);
		}

		private static object Copy(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || value is Delegate || value is Type)
			{
				return value;
			}
			Object reference = value as Object;
			if (reference != null)
			{
				object mapped;
				return map.TryGetValue(reference, out mapped) ? mapped : value;
			}
			// Every field of a struct is copied here, private ones included, with no check for
			// [Serializable]. Unity's serializer keeps only the public and [SerializeField] fields
			// of a serializable struct.
			if (type.IsValueType)
			{
				object box = RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(ValueType); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(box, Copy(f.GetValue(value), map, depth + 1));
					}
				}
				return box;
			}
			object existing;
			if (map.TryGetValue(value, out existing))
			{
				return existing;
			}
			// Past depth 10, the original object is shared rather than copied. Unity's serializer
			// instead stops at its depth limit of 10, and the deeper data does not reach the copy.
			if (depth > MaxDepth)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = arrayCopy;
				for (int i = 0; i < array.Length; i++)
				{
					arrayCopy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				}
				return arrayCopy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList listCopy = (IList)Activator.CreateInstance(type);
				map[value] = listCopy;
				foreach (object item in (IList)value)
				{
					listCopy.Add(Copy(item, map, depth + 1));
				}
				return listCopy;
			}
			// Any dictionary reaching this point is copied deeply, provided its type has a
			// parameterless constructor. Unity's serializer does not keep dictionaries at all.
			IDictionary dictionary = value as IDictionary;
			if (dictionary != null && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary dictionaryCopy = (IDictionary)Activator.CreateInstance(type);
				map[value] = dictionaryCopy;
				foreach (DictionaryEntry entry in dictionary)
				{
					dictionaryCopy[Copy(entry.Key, map, depth + 1)] = Copy(entry.Value, map, depth + 1);
				}
				return dictionaryCopy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(Object).Assembly)
			{
				object copy = JsonUtility.NewInstance(type);
				map[value] = copy;
				CopyFields(value, copy, map, depth);
				return copy;
			}
			return value;
		}
	}
}
