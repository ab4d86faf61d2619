// Stand-in for Unity's Motion, AnimationClip, TrackedReference and AnimationState, written from this project's calls.
using System;

namespace UnityEngine
{
	public class Motion : Object
	{
	}

	// An animation asset. Nothing is animated; only its length is used (it times how long an
	// Animation plays it).
	public sealed class AnimationClip : Motion
	{
		// Seconds. Settable so a host can give a placeholder clip the length of the real one.
		public float length { get; set; }

		// Posing the object at a time of the clip is drawing only: nothing to do.
		public void SampleAnimation(GameObject go, float time)
		{
		}
	}

	public class TrackedReference
	{
	}

	// One clip inside an Animation component, with its play state.
	public sealed class AnimationState : TrackedReference
	{
		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
			speed = 1f;
		}

		public string name { get; private set; }

		public AnimationClip clip { get; private set; }

		public float speed { get; set; }

		// Play state: a copy made by Instantiate starts stopped.
		[NonSerialized] internal bool playing;

		// Seconds played since the clip (re)started.
		[NonSerialized] internal float time;
	}
}
