/*
 * Response model for one match replay: a tournament flag plus the replay records read from the
 * JSON key replay.
 */
namespace TaltaTix.Hope.MatchHistory {
	using Backend;
	using Newtonsoft.Json;

	public class MatchReplayData : ResponseData {
		[JsonProperty("is_tournament")]
		public bool IsTournamentMode { get; private set; }

		[JsonProperty("replay")]
		public Replay[] Replay { get; set; }
	}
}
