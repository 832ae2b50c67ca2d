/*
 * Calls the get_match_replay backend action, identifying the match by player ID and room ID, and
 * parses the reply as MatchReplayData.
 */
namespace TaltaTix.Hope.MatchHistory {
	using System;
	using Backend;
	using Newtonsoft.Json;
	using UnityEngine;
	using UserAuthentication;

	public class MatchReplayRequest : GameRequest {
		public MatchReplayRequest(Params args, Action<Response> responseCallback) : base(responseCallback) {
			Debug.Assert(args.PlayerID != null, "PlayerID must be set");
			// Missing IDs are only logged by these assertions, and both parameters are still
			// added.
			Debug.Assert(args.RoomID != null, "RoomID must be set");

			this.AddParameter("player_id", args.PlayerID);
			this.AddParameter("room_id", args.RoomID);
		}

		public override Type ModelDataType => typeof(MatchReplayData);

		public override string ActionName => "get_match_replay";

		public struct Params {
			public string PlayerID;
			public string RoomID;
		}
	}
}
