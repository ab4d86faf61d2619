/*
 * Tracks asks that wait for a native answer, keyed by AskID, from registration until their
 * callback takes them out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Swim.Social.Internal
{
	class AskManager
	{
		Dictionary<uint, Ask> PendingAsks = new Dictionary<uint, Ask>();

		public AskManager() { }

		public T CreateAsk<T>() where T : Ask, new()
		{
			T newTask = new T();
            // Dictionary.Add throws if a pending ask already uses this AskID.
            PendingAsks.Add(newTask.AskID, newTask);
            return newTask;
		}

		/// <summary>
		/// Registers an ask built by the caller, for ask types that have no parameterless
		/// constructor and so cannot use CreateAsk.
		/// </summary>
		public T AddAsk<T>(T NewAsk) where T : Ask
		{
            PendingAsks.Add(NewAsk.AskID, NewAsk);
            return NewAsk;
		}

		public T FindAndRemoveAskWithID<T>(uint AskID) where T : Ask
		{
			Ask FoundAsk;
			// The entry is removed even when it is not a T; then null comes back, just as for an
			// unknown ID.
			if (PendingAsks.TryGetValue(AskID, out FoundAsk))
			{
				PendingAsks.Remove(AskID);
				return FoundAsk as T;
			}
			else
			{
				return null;
			}
		}
	}
}
