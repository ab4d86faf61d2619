/*
 * Three asks send scores to native code and share one completion path in AddScoresAskBase.
 * AddScoresAsk sends a DataArray of scores, AddSingleScoreAsk sends one score for one board key,
 * and SetScoresAsk reuses AddScoresAsk's Scores but calls SetScores instead. All three pass the
 * same static callback. The callback looks the Ask up as AddScoresAskBase, so a result of any of
 * these types is matched, stored and marked finished.
 */
#region

using AOT;
using System;
using System.Runtime.InteropServices;
using Swim.Social.Internal;
using UnityEngine;

#endregion

namespace Swim.Social {
	public class AddScoresAsk : AddScoresAskBase {
		public AddScoresAsk() {
		}

		public DataArray<SCAddScoreData> Scores { get; set; }

		protected override void OnExecutionStart() {
			if (Scores == null) {
				// A null list is replaced by a DataArray over IntPtr.Zero so the native call
				// always receives an object.
				Scores = new DataArray<SCAddScoreData>(IntPtr.Zero);
			}

			NativeScoreAndTournamentFunctions.AddScores(AskID, Utils.NotNullString(Label),
				m_cachedCallback_OnAddOrSetScoreComplete, Scores);
		}
	}

	public class AddSingleScoreAsk : AddScoresAskBase {
		public AddSingleScoreAsk() {
		}

		public uint BoardKey { get; set; }
		public uint Score { get; set; }

		protected override void OnExecutionStart() {
			NativeScoreAndTournamentFunctions.AddScore(AskID, Utils.NotNullString(Label),
				m_cachedCallback_OnAddOrSetScoreComplete, BoardKey, Score);
		}
	}

	/// <summary>
	/// Inherits Scores and its null handling from AddScoresAsk and overrides only the native entry
	/// point used.
	/// </summary>
	public class SetScoresAsk : AddScoresAsk {
		public SetScoresAsk() {
		}

		protected override void OnExecutionStart() {
			if (Scores == null) {
				Scores = new DataArray<SCAddScoreData>(IntPtr.Zero);
			}

			NativeScoreAndTournamentFunctions.SetScores(AskID, Utils.NotNullString(Label),
				m_cachedCallback_OnAddOrSetScoreComplete, Scores);
		}
	}

	public abstract class AddScoresAskBase : Ask {
		protected AddScoresAskBase() {
		}

		public string Label { get; set; }

		internal void OnAddOrSetScoreComplete(string Label,
			DataArray<SCAddScoreData> ScoresAdded, bool Succeded) {
			Result_Label = Label;
			Result_Scores = ScoresAdded;
			Result_Succeded = Succeded;
			MarkAsFinished();
		}

		public bool Result_Succeded { get; private set; }
		/// <summary>
		/// Unlike Result_Succeded, this setter is public.
		/// </summary>
		public DataArray<SCAddScoreData> Result_Scores { get; set; }

		// A static reference keeps the delegate, and the native entry made for it, alive until the answer comes.
		private protected static readonly NativeScoreAndTournamentFunctions.AddOrSetScoreCompleteDelegate m_cachedCallback_OnAddOrSetScoreComplete = Callback_OnAddOrSetScoreComplete;

		[MonoPInvokeCallback(
			typeof(NativeScoreAndTournamentFunctions.AddOrSetScoreCompleteDelegate))]
		protected static void Callback_OnAddOrSetScoreComplete(uint AskID,
			[MarshalAs(UnmanagedType.LPStr)] string Label, IntPtr ScoreDataArrayPtr, bool Succeded) {
			// Wrapped before the lookup, so it is created whether or not a matching Ask exists.
			var ScoresAdded =
				new DataArray<SCAddScoreData>(ScoreDataArrayPtr);

			// Looked up by the base type, so an AddScoresAsk, AddSingleScoreAsk or SetScoresAsk
			// with this ID all match.
			var TheAsk =
				SocialSDK.Instance.Asks.FindAndRemoveAskWithID<AddScoresAskBase>(AskID);
			if (TheAsk == null) {
				Debug.LogError("Callback_OnAddScoreComplete: Ask not found with id: " + AskID);
			} else {
				TheAsk.OnAddOrSetScoreComplete(Label, ScoresAdded, Succeded);
			}
		}
	}
}
