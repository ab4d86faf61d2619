// Stand-in for Unity's legacy Animation component, written from this project's calls.
using System.Collections.Generic;

namespace UnityEngine
{
	// Plays clips by name. Nothing moves, but the play state is real: a clip plays from Play
	// until Stop or until its length has passed (at its state's speed, in game time), and
	// isPlaying says so.
	public sealed class Animation : Behaviour
	{
		private AnimationClip defaultClip;

		// The states in the order their clips were added.
		private List<AnimationState> states = new List<AnimationState>();

		// The default clip, played by Play(); setting it also adds it under its own name.
		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && FindState(value.name) == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in states)
				{
					if (state.playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public AnimationState this[string name]
		{
			get { return FindState(name); }
		}

		// Adds a clip under a name (replacing a state of that name). Unity's own API; it is how a
		// host gives an Animation the clips a scene would have listed on it.
		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> list = states;
			list.RemoveAll(s => s.name == newName);
			list.Add(new AnimationState(newName, clip));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = FindState(name);
			return state != null ? state.clip : null;
		}

		public bool Play()
		{
			if (defaultClip == null)
			{
				return false;
			}
			return Play(defaultClip.name);
		}

		// Stops the other clips. A clip that is already playing goes on without rewinding, as in
		// Unity.
		public bool Play(string animation)
		{
			AnimationState target = FindState(animation);
			if (target == null)
			{
				return false;
			}
			foreach (AnimationState state in states)
			{
				if (state != target)
				{
					state.playing = false;
					state.time = 0f;
				}
			}
			if (!target.playing)
			{
				target.time = 0f;
				target.playing = true;
			}
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in states)
			{
				state.playing = false;
				state.time = 0f;
			}
		}

		// Advances the playing clips by the frame's game time.
		private void Update()
		{
			foreach (AnimationState state in states)
			{
				if (!state.playing)
				{
					continue;
				}
				state.time += Time.deltaTime * System.Math.Abs(state.speed);
				float length = state.clip != null ? state.clip.length : 0f;
				if (state.time >= length)
				{
					state.playing = false;
					state.time = 0f;
				}
			}
		}

		private AnimationState FindState(string name)
		{
			foreach (AnimationState state in states)
			{
				if (state.name == name)
				{
					return state;
				}
			}
			return null;
		}
	}
}
