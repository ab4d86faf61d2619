// Stand-in for Unity's JsonUtility API, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	// Unity's serializer rules: public fields and [SerializeField] ones (not [NonSerialized], not
	// static or readonly), of primitive, string, enum (as its number), [Serializable] class or
	// struct, engine struct (Vector3, Color, ...), array or List of these. Dictionaries,
	// interfaces and delegates are left out. A null string is written "", a null list [],
	// a null nested class as one with default values. An engine object reference is written as
	// {"instanceID":n}; when reading, a string in its place is a Resources path.
	public static class JsonUtility
	{
		private const int MaxDepth = 10;

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		/// <summary>
		/// Unity also offers ToJson(obj, prettyPrint), which can indent the output; this stub has
		/// only the compact form, with no whitespace between tokens.
		/// </summary>
		public static string ToJson(object obj)
		{
			if (obj == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			WriteObject(sb, obj, obj.GetType(), 0);
			return sb.ToString();
		}

		internal static object FromJson(string json, Type type)
		{
			if (json == null)
			{
				throw new ArgumentNullException("json");
			}
			if (json.Trim().Length == 0)
			{
				return null;
			}
			if (typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			object target;
			// Unity's FromJson refuses every type derived from UnityEngine.Object,
			// ScriptableObject included, and points callers to FromJsonOverwrite. This stub
			// instead creates the asset without waking it, fills it from the JSON, and only then
			// sends it Awake and OnEnable, so those messages already see the loaded fields.
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				target = ScriptableObject.CreateUnawakened(type);
				Overwrite(json, target);
				EngineHost.AwakenAsset((ScriptableObject)target);
				return target;
			}
			target = NewInstance(type);
			return Overwrite(json, target);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			Overwrite(json, objectToOverwrite);
		}

		// FromJsonOverwrite: fills the fields the JSON names, keeps the others.
		internal static object Overwrite(string json, object target)
		{
			JsonDocument document;
			try
			{
				document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			using (document)
			{
				if (document.RootElement.ValueKind != JsonValueKind.Object)
				{
					throw new ArgumentException("JSON must represent an object type.");
				}
				return ReadObject(document.RootElement, target, target.GetType(), 0);
			}
		}

		// The "$type" member that names an asset's class in an untyped Resources file.
		internal static string ReadTypeMember(string json)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
				{
					JsonElement value;
					if (document.RootElement.ValueKind == JsonValueKind.Object && document.RootElement.TryGetProperty("$type", out value) && value.ValueKind == JsonValueKind.String)
					{
						return value.GetString();
					}
				}
			}
			catch (JsonException)
			{
			}
			return null;
		}

		// ---- which fields ----

		private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> fields;
			if (s_Fields.TryGetValue(type, out fields))
			{
				return fields;
			}
			fields = new List<FieldInfo>();
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			bool engineStruct = type.IsValueType && type.Assembly == typeof(Object).Assembly;
			foreach (Type t in chain)
			{
				// The engine's own classes keep no data here.
				if (!engineStruct && t.Assembly == typeof(Object).Assembly)
				{
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
					{
						continue;
					}
					if (!engineStruct && !f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0)
					{
						continue;
					}
					if (!IsSerializableType(f.FieldType, 0))
					{
						continue;
					}
					fields.Add(f);
				}
			}
			s_Fields[type] = fields;
			return fields;
		}

		internal static bool IsSerializableType(Type type, int depth)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
			{
				return true;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (depth == 0)
			{
				Type element = ElementType(type);
				if (element != null)
				{
					return IsSerializableType(element, 1);
				}
			}
			if (type.IsPointer || type.IsInterface || type.IsAbstract || type.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(type) || typeof(IEnumerable).IsAssignableFrom(type))
			{
				return false;
			}
			if (type.IsValueType)
			{
				return type.Assembly == typeof(Object).Assembly || type.IsDefined(typeof(SerializableAttribute), false);
			}
			return type.IsDefined(typeof(SerializableAttribute), false);
		}

		// T for T[] and List<T>; null for anything else.
		internal static Type ElementType(Type type)
		{
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				return type.GetElementType();
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return type.GetGenericArguments()[0];
			}
			return null;
		}

		internal static object NewInstance(Type type)
		{
			if (type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		// Unity's serializer leaves no serialized field null: a new component or asset gets an empty
		// string, array or list and a new instance of each serializable class, as a scene would.
		internal static void FillSerializedDefaults(object target, int depth)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType))
				{
					continue;
				}
				Type element = ElementType(f.FieldType);
				if (f.FieldType == typeof(string))
				{
					f.SetValue(target, "");
				}
				else if (f.FieldType.IsArray)
				{
					f.SetValue(target, Array.CreateInstance(element, 0));
				}
				else if (element != null)
				{
					f.SetValue(target, NewInstance(f.FieldType));
				}
				else if (depth < 7)
				{
					object value = NewInstance(f.FieldType);
					FillSerializedDefaults(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		// ---- reading ----

		private static object ReadObject(JsonElement element, object target, Type type, int depth)
		{
			foreach (FieldInfo field in SerializedFields(type))
			{
				JsonElement value;
				if (!element.TryGetProperty(field.Name, out value))
				{
					continue;
				}
				object current = field.GetValue(target);
				field.SetValue(target, ReadValue(value, field.FieldType, current, depth + 1));
			}
			return target;
		}

		// A value of the given type, for a host that fills an engine component's properties.
		internal static object ReadMember(JsonElement value, Type type)
		{
			return ReadValue(value, type, null, 0);
		}

		private static object ReadValue(JsonElement value, Type type, object current, int depth)
		{
			if (type == typeof(string))
			{
				switch (value.ValueKind)
				{
					case JsonValueKind.String:
						return value.GetString();
					case JsonValueKind.Null:
						return "";
					default:
						return value.GetRawText();
				}
			}
			if (type == typeof(bool))
			{
				if (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
				{
					return value.GetBoolean();
				}
				if (value.ValueKind == JsonValueKind.Number)
				{
					return value.GetDouble() != 0;
				}
				return current ?? false;
			}
			if (type.IsEnum)
			{
				if (value.ValueKind == JsonValueKind.String)
				{
					try
					{
						return Enum.Parse(type, value.GetString(), true);
					}
					catch (ArgumentException)
					{
						return current ?? Activator.CreateInstance(type);
					}
				}
				if (value.ValueKind == JsonValueKind.Number)
				{
					return Enum.ToObject(type, value.GetInt64());
				}
				return current ?? Activator.CreateInstance(type);
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				double number;
				if (value.ValueKind == JsonValueKind.Number)
				{
					if (type == typeof(long) || type == typeof(ulong))
					{
						long whole;
						if (value.TryGetInt64(out whole))
						{
							return Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
						}
					}
					number = value.GetDouble();
				}
				else if (value.ValueKind == JsonValueKind.String && double.TryParse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
				}
				else
				{
					return current ?? Activator.CreateInstance(type);
				}
				if (type == typeof(float))
				{
					return (float)number;
				}
				if (type == typeof(double))
				{
					return number;
				}
				if (type == typeof(char))
				{
					return (char)(int)number;
				}
				return Convert.ChangeType(Math.Truncate(number), type, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (value.ValueKind == JsonValueKind.String)
				{
					if (Resources.s_Filling != null && value.GetString().StartsWith("./", StringComparison.Ordinal))
					{
						return Resources.FindInPrefab(value.GetString(), type);
					}
					return Resources.Load(value.GetString(), type);
				}
				return null;
			}
			Type element = ElementType(type);
			if (element != null)
			{
				if (value.ValueKind != JsonValueKind.Array)
				{
					return current;
				}
				IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (JsonElement item in value.EnumerateArray())
				{
					items.Add(ReadValue(item, element, null, depth + 1));
				}
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, items.Count);
					items.CopyTo(array, 0);
					return array;
				}
				return items;
			}
			if (value.ValueKind != JsonValueKind.Object || depth > MaxDepth)
			{
				return current;
			}
			object target = current ?? NewInstance(type);
			return ReadObject(value, target, type, depth);
		}

		// ---- writing ----

		private static void WriteObject(StringBuilder sb, object obj, Type type, int depth)
		{
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo field in SerializedFields(type))
			{
				if (depth >= MaxDepth && !IsLeaf(field.FieldType))
				{
					continue;
				}
				if (!first)
				{
					sb.Append(',');
				}
				first = false;
				WriteString(sb, field.Name);
				sb.Append(':');
				WriteValue(sb, field.GetValue(obj), field.FieldType, depth + 1);
			}
			sb.Append('}');
		}

		private static bool IsLeaf(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
		}

		private static void WriteValue(StringBuilder sb, object value, Type type, int depth)
		{
			if (type == typeof(string))
			{
				WriteString(sb, (string)value ?? "");
			}
			else if (type == typeof(bool))
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (type.IsEnum)
			{
				sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			}
			else if (type == typeof(float))
			{
				sb.Append(Number((float)value));
			}
			else if (type == typeof(double))
			{
				sb.Append(Number((double)value));
			}
			else if (type == typeof(char))
			{
				sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
			}
			else if (type.IsPrimitive || type == typeof(decimal))
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (typeof(Object).IsAssignableFrom(type))
			{
				Object reference = value as Object;
				sb.Append("{\"instanceID\":").Append(reference ? reference.GetInstanceID() : 0).Append('}');
			}
			else if (ElementType(type) != null)
			{
				Type element = ElementType(type);
				sb.Append('[');
				IList items = value as IList;
				if (items != null)
				{
					for (int i = 0; i < items.Count; i++)
					{
						if (i > 0)
						{
							sb.Append(',');
						}
						WriteValue(sb, items[i], element, depth + 1);
					}
				}
				sb.Append(']');
			}
			else
			{
				WriteObject(sb, value ?? NewInstance(type), type, depth);
			}
		}

		private static string Number(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				return "0";
			}
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		private static string Number(float value)
		{
			if (float.IsNaN(value) || float.IsInfinity(value))
			{
				return "0";
			}
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		private static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"':
						sb.Append("\\\"");
						break;
					case '\\':
						sb.Append("\\\\");
						break;
					case '\n':
						sb.Append("\\n");
						break;
					case '\r':
						sb.Append("\\r");
						break;
					case '\t':
						sb.Append("\\t");
						break;
					case '\b':
						sb.Append("\\b");
						break;
					case '\f':
						sb.Append("\\f");
						break;
					default:
						if (c < 0x20)
						{
							sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}
	}
}
