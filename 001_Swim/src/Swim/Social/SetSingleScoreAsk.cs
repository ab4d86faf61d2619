/*
 * Uses the inherited Label, BoardKey and Score but starts the native SetScore call instead, with
 * its own statically cached completion delegate.
 */
using AOT;
using Swim.Social.Internal;

namespace Swim.Social
{
	public class SetSingleScoreAsk : AddSingleScoreAsk
	{
		private static NativeScoreAndTournamentFunctions.AddOrSetScoreCompleteDelegate m_cachedCallback_OnAddOrSetScoreComplete = Callback_OnAddOrSetScoreComplete;

		protected override void OnExecutionStart()
		{
			NativeScoreAndTournamentFunctions.SetScore(AskID, Utils.NotNullString(Label), m_cachedCallback_OnAddOrSetScoreComplete, BoardKey, Score);
		}
	}
}
