// Stand-in for the IsUnityNull() extension that this project calls (in Unity it comes with the
// visual scripting package), written from this project's calls.
namespace UnityEngine
{
	public static class UnityNullExtensions
	{
		// True for null and for a destroyed Unity object (which compares equal to null).
		public static bool IsUnityNull(this object o)
		{
			if (o == null)
			{
				return true;
			}
			Object unityObject = o as Object;
			if (ReferenceEquals(unityObject, null))
			{
				return false;
			}
			return unityObject == null;
		}
	}
}
