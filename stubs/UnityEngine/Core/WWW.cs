// Stand-in for Unity's WWW API, written from this project's calls.
using System.Net;

namespace UnityEngine
{
	public static class WWW
	{
		// Form encoding: spaces become '+', other reserved characters %XX (UTF-8).
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}
}
