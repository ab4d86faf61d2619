// Stand-in for Unity's Animator, written from this project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Keeps the parameters the game sets; no state machine runs. Get* answer what was set.
	public class Animator : Behaviour
	{
		// Run-time values: a copy made by Instantiate starts without them, as in Unity.
		[NonSerialized] private Dictionary<string, bool> bools;
		[NonSerialized] private Dictionary<string, int> integers;
		[NonSerialized] private Dictionary<string, float> floats;

		public float speed { get; set; } = 1f;

		public void SetBool(string name, bool value)
		{
			EnsureParameters();
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			EnsureParameters();
			bool value;
			return bools.TryGetValue(name, out value) && value;
		}

		public void SetInteger(string name, int value)
		{
			EnsureParameters();
			integers[name] = value;
		}

		public int GetInteger(string name)
		{
			EnsureParameters();
			int value;
			return integers.TryGetValue(name, out value) ? value : 0;
		}

		public void SetFloat(string name, float value)
		{
			EnsureParameters();
			floats[name] = value;
		}

		public float GetFloat(string name)
		{
			EnsureParameters();
			float value;
			return floats.TryGetValue(name, out value) ? value : 0f;
		}

		// A trigger is a bool that a state machine would clear when it fires; none runs here, so
		// it stays set and GetBool reads it.
		public void SetTrigger(string name)
		{
			EnsureParameters();
			bools[name] = true;
		}

		private void EnsureParameters()
		{
			if (bools == null)
			{
				bools = new Dictionary<string, bool>();
				integers = new Dictionary<string, int>();
				floats = new Dictionary<string, float>();
			}
		}
	}
}
