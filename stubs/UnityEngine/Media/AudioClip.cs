// Stand-in for Unity's AudioClip, written from this project's calls.
using UnityEngine.Audio;

namespace UnityEngine
{
	// A sound asset; nothing is loaded or heard. Its length times how long a source plays it.
	public sealed class AudioClip : AudioResource
	{
		// Seconds. Settable so a host can give a placeholder clip the length of the real one.
		public float length { get; set; }
	}
}
