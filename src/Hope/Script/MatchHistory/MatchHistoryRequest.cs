/*
 * Calls the get_replay_summaries backend action for one player and parses the reply as
 * HistoryMatchDataResults.
 */
namespace TaltaTix.Hope.MatchHistory {
	using System;
	using Backend;
	using Newtonsoft.Json;
	using UnityEngine;
	using UserAuthentication;

	public class MatchHistoryRequest : GameRequest {
		public MatchHistoryRequest(Params args, Action<Response> responseCallback) : base(responseCallback) {
			// A null PlayerID only logs an assertion, and the parameter is still added.
			Debug.Assert(args.PlayerID != null, "PlayerID must be set");
			this.AddParameter("player_id", args.PlayerID);
		}

		public override Type ModelDataType => typeof(HistoryMatchDataResults);

		public override string ActionName => "get_replay_summaries";

		public struct Params {
			public string PlayerID;
		}
	}
}
