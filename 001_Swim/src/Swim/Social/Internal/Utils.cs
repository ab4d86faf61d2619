/*
 * Small helpers: one turns null strings into empty ones before they go to native code, and the
 * others convert objects to and from JSON with Unity's JsonUtility.
 */
using UnityEngine;



namespace Swim.Social.Internal
{
    internal class Utils
    {

		public static string NotNullString(string Value)
		{
			return Value == null ? string.Empty : Value;
		}

		/// <summary>
		/// Returns null instead of throwing when JsonUtility rejects the text with an
		/// ArgumentException.
		/// </summary>
		public static T DeserializeData<T>(string Data) where T : class
		{
			try
			{
				return JsonUtility.FromJson<T>(Data);
			}
			catch( System.ArgumentException)
			{
				return null;
			}
		}

		public static string SerializeData<T>(T Data)
		{
			return JsonUtility.ToJson(Data);
		}
	}
}
