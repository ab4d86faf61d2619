// Stand-in for Unity's UnityEngine.Audio API (AudioResource, AudioMixer, AudioMixerGroup), written from this project's calls.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	// Base of playable audio assets such as AudioClip.
	public abstract class AudioResource : Object
	{
	}

	// Keeps the values written to its exposed parameters; nothing is mixed.
	public class AudioMixer : Object
	{
		private Dictionary<string, float> exposedValues = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			exposedValues[name] = value;
			return true;
		}

		// Answers the last value written with SetFloat.
		public bool GetFloat(string name, out float value)
		{
			return exposedValues.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
	}
}
