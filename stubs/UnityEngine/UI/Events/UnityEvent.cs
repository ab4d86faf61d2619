// Stand-in for Unity's UnityEngine.Events API (UnityAction, UnityEvent), written from this project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	// Keeps the runtime listeners of an event in the order they were added.
	[Serializable]
	public abstract class UnityEventBase
	{
		// Listeners added at run time. Like Unity, a copy of the event made by Instantiate does
		// not take them over.
		[NonSerialized] private List<Delegate> listeners;

		protected void AddCall(Delegate call)
		{
			if (call == null)
			{
				return;
			}
			if (listeners == null)
			{
				listeners = new List<Delegate>();
			}
			listeners.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			// Removes every registration of the same target and method, like Unity does.
			if (listeners != null)
			{
				listeners.RemoveAll(d => d.Equals(call));
			}
		}

		// A copy, so listeners added or removed while the event runs take effect on the next Invoke.
		protected Delegate[] GetCalls()
		{
			return listeners != null ? listeners.ToArray() : new Delegate[0];
		}

		public void RemoveAllListeners()
		{
			if (listeners != null)
			{
				listeners.Clear();
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			foreach (Delegate call in GetCalls())
			{
				((UnityAction)call)();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in GetCalls())
			{
				((UnityAction<T0>)call)(arg0);
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate call in GetCalls())
			{
				((UnityAction<T0, T1>)call)(arg0, arg1);
			}
		}
	}
}
