/*
 * Asks native code for the player's tournaments and hands the answer to the pending ask with the
 * same AskID. OnExecutionStart starts the call, and the static callback looks up and removes the
 * ask, then calls OnComplete on it.
 */
using AOT;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Swim.Social
{
	public class GetPlayerTournamentsAsk : ListTournamentsBaseAsk
	{
		#region Internal and native  
		// A static reference keeps the delegate, and the native entry made for it, alive until the answer comes.
		private static readonly Internal.NativeScoreAndTournamentFunctions.GetPlayerTournamentsDelegate m_cachedCallback_OnGetPlayerTournaments = Callback_OnGetPlayerTournaments;

		protected override void OnExecutionStart()
		{
			// A null Label is sent as an empty string. The answer arrives later through the cached
			// callback, not as a return value.
			Internal.NativeScoreAndTournamentFunctions.GetPlayerTournaments(
				AskID, Internal.Utils.NotNullString(Label), m_cachedCallback_OnGetPlayerTournaments);
		}

		/// <summary>
		/// Native code calls this, so it is static and marked for AOT builds. The tournament
		/// wrapper is built before the lookup, even when no ask matches. The ask is removed before
		/// OnComplete, so a repeated answer with this ID is only logged.
		/// </summary>
		[MonoPInvokeCallback(typeof(Internal.NativeScoreAndTournamentFunctions.GetPlayerTournamentsDelegate))]
		static void Callback_OnGetPlayerTournaments(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, 
			IntPtr TournamentsPtr, bool Succeded)
		{
			DataArray<SCTournamentData> Tournaments = new DataArray<SCTournamentData>(TournamentsPtr);

			var Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetPlayerTournamentsAsk>(AskID);
			if (Ask == null)
			{
				Debug.LogError("Callback_OnGetPlayerTournaments: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnComplete(Label, Tournaments, Succeded);
			}
		}
		#endregion
	}
}
