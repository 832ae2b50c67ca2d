/*
 * Response model for the match history request, holding match summaries read from the JSON key
 * replay.
 */
namespace TaltaTix.Hope.MatchHistory {
	using Backend;
	using Newtonsoft.Json;

	public class HistoryMatchDataResults : ResponseData {
		[JsonProperty("replay")]
		public MatchResult[] MatchResults { get; private set; }
	}
}
