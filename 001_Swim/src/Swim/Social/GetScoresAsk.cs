/*
 * Sends the query held in RequestCollection to the native side. When the native callback fires, it
 * collects a player map and an array of score responses. The collection is created in the
 * constructor, so callers fill it before calling StartExecution. The static callback wraps both
 * native pointers, finds the pending ask by ID and passes the results to OnGetScoresComplete,
 * which stores them and marks the ask finished.
 */
using System;
using System.Runtime.InteropServices;
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
	public class GetScoresAsk : Ask
	{
		public string Label { get; set; } = null;
		public GetScoresAskDataCollection RequestCollection { get; private set; }
		public SCPlayerDataMap Result_PlayersMap { get; private set; }
		public DataArray<SCGetScoresResponse> Result_ScoreResponses { get; private set; }
		public bool Result_Status { get; private set; }

		private static NativeScoreAndTournamentFunctions.GetScoreCompleteDelegate m_cachedCallback_OnGetScoresComplete = Callback_OnGetScoresComplete;

		public GetScoresAsk()
		{
			RequestCollection = GetScoresAskDataCollection.Construct();
		}

		protected override void OnExecutionStart()
		{
			NativeScoreAndTournamentFunctions.GetScores(AskID, Utils.NotNullString(Label), m_cachedCallback_OnGetScoresComplete, RequestCollection);
		}

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnGetScoresComplete(string Label, SCPlayerDataMap Players, DataArray<SCGetScoresResponse> ScoreResponses, bool Succeded)
		{
			Result_Label = Label;
			Result_PlayersMap = Players;
			Result_ScoreResponses = ScoreResponses;
			// Result_Status holds the success flag that the other asks keep in Result_Succeded.
			Result_Status = Succeded;
			MarkAsFinished();
		}

		[MonoPInvokeCallback(typeof(NativeScoreAndTournamentFunctions.GetScoreCompleteDelegate))]
		private static void Callback_OnGetScoresComplete(uint AskID, [MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr PlayersMapPtr, System.IntPtr GetScoresResponseArrayPtr, bool Succeded)
		{
			// Both wrappers are created before the lookup, so they exist even when no matching ask
			// is found.
			SCPlayerDataMap Players = new SCPlayerDataMap(PlayersMapPtr);
			DataArray<SCGetScoresResponse> GetScoresResponseArray = new DataArray<SCGetScoresResponse>(GetScoresResponseArrayPtr);
			GetScoresAsk Ask = SocialSDK.Instance.Asks.FindAndRemoveAskWithID<GetScoresAsk>(AskID);
			if (Ask == null)
			{
				UnityEngine.Debug.LogError("Callback_OnGetScoresComplete: Ask not found with id: " + AskID);
			}
			else
			{
				Ask.OnGetScoresComplete(Label, Players, GetScoresResponseArray, Succeded);
			}
		}
	}
}
