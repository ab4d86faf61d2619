/*
 * Asks native code for the tournament list and passes the answer to the pending ask with the same
 * AskID through OnComplete.
 */
using AOT;
using System;
using System.Runtime.InteropServices;
using UnityEngine;


namespace Swim.Social
{
	public class ListTournamentsAsk : ListTournamentsBaseAsk
	{
		#region Internal and native   
		// A static reference keeps the delegate, and the native entry made for it, alive until the answer comes.
		private static readonly Internal.NativeScoreAndTournamentFunctions.ListTournamentsDelegate m_cachedCallback_OnListTournaments = Callback_OnListTournaments;

		protected override void OnExecutionStart()
		{
			// A null Label is sent as an empty string.
			Internal.NativeScoreAndTournamentFunctions.ListTournaments(
				AskID, Internal.Utils.NotNullString(Label), m_cachedCallback_OnListTournaments);
		}

		/// <summary>
		/// The ask is removed from the manager before OnComplete runs, so a second answer with the
		/// same AskID finds nothing and only logs an error.
		/// </summary>
		[MonoPInvokeCallback(typeof(Internal.NativeScoreAndTournamentFunctions.ListTournamentsDelegate))]
		static void Callback_OnListTournaments(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label,
			IntPtr TournamentsPtr, bool Succeded)
		{
			DataArray<SCTournamentData> Tournaments = new DataArray<SCTournamentData>(TournamentsPtr);

			var Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<ListTournamentsAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnListTournaments: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnComplete(Label, Tournaments, Succeded);
			}
		}
		#endregion
	}
}
