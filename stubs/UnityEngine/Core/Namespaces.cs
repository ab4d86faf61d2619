// Stand-in for Unity's UnityEngine.Assertions and UnityEngine.SocialPlatforms namespaces, written
// from this project's calls: the game imports them and uses nothing from them. A namespace
// exists in a referenced assembly only if it holds a type, hence the internal markers.
namespace UnityEngine.Assertions
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityEngine.SocialPlatforms
{
	internal static class NamespaceMarker
	{
	}
}
