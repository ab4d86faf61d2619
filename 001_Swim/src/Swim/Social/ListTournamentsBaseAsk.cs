using Swim.Social.Internal;

namespace Swim.Social
{
	/// <summary>
	/// Shared result storage and completion for asks that return a list of tournaments; subclasses
	/// provide the native call and callback.
	/// </summary>
	public abstract class ListTournamentsBaseAsk : Ask
	{
		public string Label { get; set; } = null;
		public DataArray<SCTournamentData> Result_Tournaments { get; private set; }
		public bool Result_Succeded { get; private set; }

		/// <summary>
		/// Called by other Callback methods to get things set on the native side, and so the ask knows its done waiting.
		/// </summary>
		internal void OnComplete(string Label, DataArray<SCTournamentData> Tournaments, bool Succeded)
		{
			Result_Label = Label;
			Result_Succeded = Succeded;
			Result_Tournaments = Tournaments;
			// Results are stored before finishing so handlers and waiting coroutines can read
			// them.
			MarkAsFinished();
		}
	}
}
