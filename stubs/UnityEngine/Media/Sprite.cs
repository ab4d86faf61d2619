// Stand-in for Unity's Sprite, written from this project's calls.
namespace UnityEngine
{
	// An image asset that UI images show; the game only passes sprites around.
	public sealed class Sprite : Object
	{
	}
}
