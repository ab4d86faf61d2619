/*
 * Base for native requests that a Unity coroutine can yield on. StartExecution sets a started flag
 * and calls the subclass's OnExecutionStart. The subclass later calls MarkAsFinished, which makes
 * keepWaiting false and raises OnFinished. Each instance takes its ID from a shared static counter
 * when it is constructed.
 */
using System;
using UnityEngine;

namespace Swim.Social
{
	public abstract class Ask : CustomYieldInstruction
	{
		public delegate void AskFinishedHandler(Ask AskFinished);

		private static uint LastAskID = 0;

		public uint AskID { get; private set; }

		public String Result_Label { get; protected set; }

		public bool IsFinished { get; private set; }

		public override bool keepWaiting
		{
			get
			{
				if (!StartedExecution)
				{
					Debug.LogError("Waiting for ask before Execution has been started! It will probably never finish...");
				}

				return !IsFinished;
			}
		}

		private bool StartedExecution;

		/// <summary>
		/// Perform operations to start fetching data on the native side. When the ask is finished, OnFinish is called.
		/// </summary>
		protected abstract void OnExecutionStart();

		public event AskFinishedHandler OnFinished;

		public Ask()
		{
			AskID = GenerateAskID();
		}

		private static uint GenerateAskID()
		{
			// The counter is pre-incremented, so the first ask gets ID 1, the second gets 2, and
			// asks that never start still use up an ID.
			return ++LastAskID;
		}

		protected void MarkAsFinished()
		{
			// IsFinished is set before the handlers run, so they see it as true. A handler's
			// exception is logged rather than rethrown.
			IsFinished = true;

			try
			{
				if (OnFinished != null)
				{
					OnFinished(this);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Serious error encountered while processing SWIM ask. Preventing exception from crashing the game.");
				Debug.LogException(e);
			}
		}

		public Ask StartExecution()
		{
			StartedExecution = true;
			OnExecutionStart();
			return this;
		}
	}
}
