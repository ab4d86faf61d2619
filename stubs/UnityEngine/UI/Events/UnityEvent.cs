// Stand-in for Unity's UnityEngine.Events API (UnityAction, UnityEvent), written from this project's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	// A listener set as a scene or prefab would (Unity's persistent call): an object, the name of its public method
	// and the argument set beside it, if any.
	[Serializable]
	internal class PersistentCall
	{
		internal Object target;
		internal string methodName;
		internal Type argumentType;
		internal object argument;

		// Like Unity, a call whose object is gone is skipped.
		internal void Invoke()
		{
			if (!target)
			{
				return;
			}
			MethodInfo method = target.GetType().GetMethod(methodName, argumentType == null ? Type.EmptyTypes : new[] { argumentType });
			try
			{
				method.Invoke(target, argumentType == null ? null : new[] { argument });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	// Keeps the persistent listeners of an event, then the runtime ones in the order they were added.
	[Serializable]
	public abstract class UnityEventBase
	{
		// Set by the host as a scene or prefab would (EngineHost.AddPersistentListener). Instantiate copies them,
		// pointed at the copy's matching object; Unity calls them before the runtime listeners.
		private List<PersistentCall> persistentCalls;

		// Listeners added at run time. Like Unity, a copy of the event made by Instantiate does
		// not take them over.
		[NonSerialized] private List<Delegate> listeners;

		internal void AddPersistentCall(Delegate call, Type argumentType, object argument)
		{
			Object target = call.Target as Object;
			if (target == null || !call.Method.IsPublic)
			{
				throw new ArgumentException("A persistent listener calls a public method of a UnityEngine.Object: " + call.Method.Name);
			}
			if (persistentCalls == null)
			{
				persistentCalls = new List<PersistentCall>();
			}
			persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, argumentType = argumentType, argument = argument });
		}

		protected void InvokePersistentCalls()
		{
			if (persistentCalls != null)
			{
				foreach (PersistentCall call in persistentCalls.ToArray())
				{
					call.Invoke();
				}
			}
		}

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

		// Like Unity, the runtime listeners only.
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
			InvokePersistentCalls();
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
			InvokePersistentCalls();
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
			InvokePersistentCalls();
			foreach (Delegate call in GetCalls())
			{
				((UnityAction<T0, T1>)call)(arg0, arg1);
			}
		}
	}
}
