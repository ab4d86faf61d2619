/*
 * Asks native code for upcoming tournaments, up to Amount of them, and hands the returned array to
 * the pending ask with the same AskID through OnComplete.
 */
using AOT;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public class ListFutureTournamentsAsk : ListTournamentsBaseAsk
	{
		#region Internal and native	
		/// <summary>
		/// Set this before execution starts. It is read only in OnExecutionStart, where it becomes
		/// the last native argument.
		/// </summary>
		public int Amount { get; set; }

		// A static reference keeps the delegate, and the native entry made for it, alive until the answer comes.
		private static readonly Internal.NativeScoreAndTournamentFunctions.ListFutureTournamentsDelegate m_cachedCallback_OnListFutureTournaments = Callback_OnListFutureTournaments;

		protected override void OnExecutionStart()
		{
			Internal.NativeScoreAndTournamentFunctions.ListFutureTournaments(
				AskID, Internal.Utils.NotNullString(Label), m_cachedCallback_OnListFutureTournaments, Amount);
		}

		/// <summary>
		/// Static and marked so that AOT-compiled builds can call it from native code. The
		/// tournament wrapper is built from the pointer before the lookup, so an unmatched ID still
		/// builds it, then logs an error.
		/// </summary>
		[MonoPInvokeCallback(typeof(Internal.NativeScoreAndTournamentFunctions.ListFutureTournamentsDelegate))]
		static void Callback_OnListFutureTournaments(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label,
			IntPtr TournamentsPtr, bool Succeded)
		{
			DataArray<SCTournamentData> Tournaments = new DataArray<SCTournamentData>(TournamentsPtr);

			var Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<ListFutureTournamentsAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnListFutureTournaments: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnComplete(Label, Tournaments, Succeded);
			}
		}
		#endregion
	}
}
