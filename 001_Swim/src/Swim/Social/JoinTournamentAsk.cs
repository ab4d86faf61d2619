using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Joins a tournament, sending both TournamentID and LeagueID.
	/// </summary>
	public class JoinTournamentAsk : Ask
	{
		public string Label { get; set; } = null;
		public int TournamentID { get; set; }
		public int LeagueID { get; set; }
		public SCTournamentData Result_Tournament { get; private set; }
		public bool Result_Succeded { get; private set; }

		private static NativeScoreAndTournamentFunctions.JoinTournamentDelegate m_cachedCallback_OnJoinTournament = Callback_OnJoinTournament;

		protected override void OnExecutionStart()
		{
			// Both IDs default to 0 if never set.
			NativeScoreAndTournamentFunctions.JoinTournament(AskID, Utils.NotNullString(Label), m_cachedCallback_OnJoinTournament, TournamentID, LeagueID);
		}

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnJoinTournamentComplete(string Label, SCTournamentData Tournament, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Tournament = Tournament;
			MarkAsFinished();
		}

		/// <summary>
		/// This method is called by the native side when a "Join Tournament" ask has completed.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeScoreAndTournamentFunctions.JoinTournamentDelegate))]
		private static void Callback_OnJoinTournament(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr TournamentPtr, bool Succeded)
		{
			// Wrapped before lookup, even for an unknown ID.
			SCTournamentData Tournament = new SCTournamentData(TournamentPtr);
			// Lookup removes the ask, so each ID completes once.
			JoinTournamentAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<JoinTournamentAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnJoinTournament: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnJoinTournamentComplete(Label, Tournament, Succeded);
			}
		}
	}
}
