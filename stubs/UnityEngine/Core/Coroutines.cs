// Stand-in for Unity's coroutine API (YieldInstruction, Coroutine, WaitForSeconds, ...), written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// A running coroutine; yield it to wait until it ends.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		// The routine and the nested routines it yielded, innermost on top.
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal Coroutines.Wait m_Wait;
		internal int m_YieldFrame;
		internal int m_YieldFixedStep;
		internal float m_Until;
		internal object m_WaitTarget;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Stack.Push(routine);
		}
	}

	// Waits this many seconds of scaled game time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	// Resumes after the frame's LateUpdate.
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
		public WaitForEndOfFrame()
		{
		}
	}

	// Resumes after the next fixed step.
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
		public WaitForFixedUpdate()
		{
		}
	}

	// A wait of its own: the coroutine stays suspended, a frame at a time, while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	// Waits this many seconds of unscaled time (the time EngineHost.Step is given, whatever Time.timeScale is).
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private readonly float m_Seconds;
		private float m_WaitUntil = -1f;

		public WaitForSecondsRealtime(float time)
		{
			m_Seconds = time;
		}

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0f)
				{
					m_WaitUntil = Time.s_RealTime + m_Seconds;
				}
				if (Time.s_RealTime < m_WaitUntil)
				{
					return true;
				}
				m_WaitUntil = -1f;
				return false;
			}
		}

		public override void Reset()
		{
			m_WaitUntil = -1f;
		}
	}

	// Work that ends in a later frame: it completes during the next EngineHost.Step.
	public class AsyncOperation : YieldInstruction
	{
		private bool m_IsDone;
		private Action<AsyncOperation> m_Completed;

		internal AsyncOperation()
		{
			EngineHost.QueueAsyncOperation(this);
		}

		public bool isDone
		{
			get { return m_IsDone; }
		}

		// A handler added after completion is called at once, like Unity.
		public event Action<AsyncOperation> completed
		{
			add
			{
				if (m_IsDone)
				{
					value(this);
				}
				else
				{
					m_Completed += value;
				}
			}
			remove
			{
				m_Completed -= value;
			}
		}

		internal void Complete()
		{
			if (m_IsDone)
			{
				return;
			}
			m_IsDone = true;
			Action<AsyncOperation> handlers = m_Completed;
			m_Completed = null;
			if (handlers != null)
			{
				try
				{
					handlers(this);
				}
				catch (Exception e)
				{
					Messages.ReportException(e);
				}
			}
		}
	}

	// Resources.LoadAsync's answer.
	public class ResourceRequest : AsyncOperation
	{
		private readonly Object m_Asset;

		internal ResourceRequest(Object asset)
		{
			m_Asset = asset;
		}

		public Object asset
		{
			get { return m_Asset; }
		}
	}

	// Runs coroutines and Invoke calls for EngineHost's frame.
	internal static class Coroutines
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			FixedUpdate,
			Coroutine,
			AsyncOperation
		}

		private sealed class PendingInvoke
		{
			public MonoBehaviour Owner;
			public MethodInfo Method;
			public float Due;
			public int Frame;
		}

		private static readonly List<Coroutine> s_Running = new List<Coroutine>();
		private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		internal static int s_FixedStepCount;

		internal static void Clear()
		{
			foreach (Coroutine c in s_Running)
			{
				c.m_Done = true;
			}
			s_Running.Clear();
			s_Invokes.Clear();
			s_FixedStepCount = 0;
		}

		// Runs the routine at once up to its first yield, like Unity.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (!owner.gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine);
			s_Running.Add(coroutine);
			Advance(coroutine);
			return coroutine;
		}

		internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
		{
			if (coroutine != null)
			{
				Finish(coroutine);
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_Running)
			{
				if (c.m_Owner == owner && c.m_Routine == routine && !c.m_Done)
				{
					Finish(c);
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Running)
			{
				if (ReferenceEquals(c.m_Owner, owner))
				{
					Finish(c);
				}
			}
		}

		// A destroyed behaviour also loses its pending Invoke calls.
		internal static void Forget(MonoBehaviour owner)
		{
			StopAll(owner);
			s_Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner));
		}

		private static void Finish(Coroutine coroutine)
		{
			coroutine.m_Done = true;
			coroutine.m_Stack.Clear();
		}

		internal static void Invoke(MonoBehaviour owner, string methodName, float time)
		{
			MethodInfo method = Messages.Find(owner.GetType(), methodName, null);
			if (method == null || method.GetParameters().Length != 0)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			PendingInvoke pending = new PendingInvoke();
			pending.Owner = owner;
			pending.Method = method;
			pending.Due = Time.s_Time + time;
			pending.Frame = Time.s_FrameCount;
			s_Invokes.Add(pending);
		}

		// Steps the coroutine until it yields something to wait for, or ends.
		private static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0)
				{
					c.m_Done = true;
					return;
				}
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Finish(c);
					Messages.ReportException(e);
					return;
				}
				if (c.m_Done)
				{
					return;
				}
				if (!moved)
				{
					c.m_Stack.Pop();
					continue;
				}
				object yielded = top.Current;
				if (yielded is CustomYieldInstruction)
				{
					// Unity asks keepWaiting first on the next frame, after Update.
					c.m_Stack.Push((IEnumerator)yielded);
					SetWait(c, null);
					return;
				}
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					c.m_Stack.Push(nested);
					continue;
				}
				Coroutine other = yielded as Coroutine;
				if (other != null && other.m_Done)
				{
					continue;
				}
				SetWait(c, yielded);
				return;
			}
		}

		private static void SetWait(Coroutine c, object yielded)
		{
			c.m_YieldFrame = Time.s_FrameCount;
			c.m_YieldFixedStep = s_FixedStepCount;
			c.m_WaitTarget = yielded;
			if (yielded is WaitForSeconds)
			{
				c.m_Wait = Wait.Seconds;
				c.m_Until = Time.s_Time + ((WaitForSeconds)yielded).m_Seconds;
			}
			else if (yielded is WaitForEndOfFrame)
			{
				c.m_Wait = Wait.EndOfFrame;
			}
			else if (yielded is WaitForFixedUpdate)
			{
				c.m_Wait = Wait.FixedUpdate;
			}
			else if (yielded is Coroutine)
			{
				c.m_Wait = Wait.Coroutine;
			}
			else if (yielded is AsyncOperation)
			{
				c.m_Wait = Wait.AsyncOperation;
			}
			else
			{
				c.m_Wait = Wait.NextFrame;
			}
		}

		private static bool Ready(Coroutine c)
		{
			switch (c.m_Wait)
			{
				case Wait.NextFrame:
					return c.m_YieldFrame < Time.s_FrameCount;
				case Wait.Seconds:
					return c.m_YieldFrame < Time.s_FrameCount && Time.s_Time >= c.m_Until;
				case Wait.Coroutine:
					return ((Coroutine)c.m_WaitTarget).m_Done;
				case Wait.AsyncOperation:
					return ((AsyncOperation)c.m_WaitTarget).isDone;
				default:
					return false;
			}
		}

		// After Update: coroutines waiting for a frame, for seconds, for another coroutine or an
		// async operation; then the Invoke calls that are due.
		internal static void ResumeAfterUpdate()
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (!c.m_Done && Ready(c))
				{
					Advance(c);
				}
			}
			// A coroutine that waited on one that ended later in this pass goes on in this frame too.
			bool resumed = true;
			while (resumed)
			{
				resumed = false;
				foreach (Coroutine c in s_Running.ToArray())
				{
					if (!c.m_Done && c.m_Wait == Wait.Coroutine && c.m_YieldFrame < Time.s_FrameCount && Ready(c))
					{
						Advance(c);
						resumed = true;
					}
				}
			}
			Cleanup();

			foreach (PendingInvoke pending in s_Invokes.ToArray())
			{
				if (pending.Frame >= Time.s_FrameCount || Time.s_Time < pending.Due)
				{
					continue;
				}
				s_Invokes.Remove(pending);
				if (pending.Owner)
				{
					Messages.Invoke(pending.Owner, pending.Method, null);
				}
			}
		}

		internal static void ResumeEndOfFrame()
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (!c.m_Done && c.m_Wait == Wait.EndOfFrame)
				{
					Advance(c);
				}
			}
			Cleanup();
		}

		internal static void ResumeAfterFixedStep()
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (!c.m_Done && c.m_Wait == Wait.FixedUpdate && c.m_YieldFixedStep < s_FixedStepCount)
				{
					Advance(c);
				}
			}
			Cleanup();
		}

		private static void Cleanup()
		{
			s_Running.RemoveAll(c => c.m_Done);
		}
	}
}
