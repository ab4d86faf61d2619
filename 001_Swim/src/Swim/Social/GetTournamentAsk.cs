using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Fetches one tournament by TournamentID.
	/// </summary>
	public class GetTournamentAsk : Ask
	{
		public string Label { get; set; } = null;
		/// <summary>
		/// Defaults to 0 if never set, and 0 is sent as it is.
		/// </summary>
		public int TournamentID { get; set; }
		public SCTournamentData Result_Tournament { get; private set; }
		public bool Result_Succeded { get; private set; }

		private static NativeScoreAndTournamentFunctions.GetTournamentDelegate m_cachedCallback_OnGetTournament = Callback_OnGetTournament;

		protected override void OnExecutionStart()
		{
			NativeScoreAndTournamentFunctions.GetTournament(AskID, Utils.NotNullString(Label), m_cachedCallback_OnGetTournament, TournamentID);
		}

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnGetTournamentComplete(string Label, SCTournamentData Tournament, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Tournament = Tournament;
			MarkAsFinished();
		}

		/// <summary>
		/// This method is called by the native side when a "Get Tournament" ask has completed.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeScoreAndTournamentFunctions.GetTournamentDelegate))]
		private static void Callback_OnGetTournament(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, System.IntPtr TournamentPtr, bool Succeded)
		{
			// The pointer is wrapped before lookup, even when no ask matches.
			SCTournamentData Tournament = new SCTournamentData(TournamentPtr);
			// Lookup removes the ask, so it completes once at most.
			GetTournamentAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetTournamentAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnGetTournament: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnGetTournamentComplete(Label, Tournament, Succeded);
			}
		}
	}
}
