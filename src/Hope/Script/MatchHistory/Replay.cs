/*
 * One round's stored replay for a player in a room, with its creation time. ReplayData holds the
 * replay as a string and, unlike the other properties, has a public setter.
 */
namespace TaltaTix.Hope.MatchHistory {
	using System;
	using Newtonsoft.Json;

	public class Replay {
		[JsonProperty("player_id")]
		public string PlayerId { get; private set; }

		[JsonProperty("room_id")]
		public string RoomId { get; private set; }

		[JsonProperty("round")]
		public long Round { get; private set; }

		[JsonProperty("created_at")]
		public DateTime CreatedAt { get; private set; }

		[JsonProperty("replay")]
		public string ReplayData { get; set; }
	}
}
