/*
 * Sends an "upload_replay" game request carrying one recorded round's replay. The Params struct
 * gathers the values, and the constructor checks them and converts them into named request
 * parameters.
 */
using TaltaTix.Backend;
using TaltaTix.Hope.Battle;

using System;
using UnityEngine;

namespace TaltaTix.Hope.Battle.Requests
{
	public class UploadReplayRequest : GameRequest
	{
		public struct Params
		{
			public String PlayerID;
			public String OpponentID;
			public RoundReplayData Replay;
			public String RoomID;
			public int Round;
			public int RoundResult;
			public String PlayerClanID;
			public String OpponentClanID;
		}

		override public Type ModelDataType { get { return null; } }
		override public string ActionName { get { return "upload_replay"; } }

		/// <summary>
		/// Unity's Debug.Assert only logs and does not throw, so every parameter is still added
		/// even when a check fails. Numbers are sent as text: Round 1 and RoundResult 0 become "1"
		/// and "0".
		/// </summary>
		public UploadReplayRequest(UploadReplayRequest.Params param, Action<Response> responseCallback)
			: base(responseCallback)
		{
			Debug.Assert(!String.IsNullOrEmpty(param.PlayerID), "Upload replay parameters PlayerID is missing");
			Debug.Assert(!String.IsNullOrEmpty(param.OpponentID), "Upload replay parameters OpponentID is missing");
			Debug.Assert(!String.IsNullOrEmpty(param.RoomID), "Upload replay parameters RoomID is missing");
			// Round is expected to lie in 0 to 2 inclusive. RoundResult has no range check.
			Debug.Assert(param.Round >= 0 && param.Round <= 2, "Upload replay parameters Round is incorrect");
			Debug.Assert(param.Replay != null, "Upload replay parameters Replay is missing");

			this.AddParameter("player_id", param.PlayerID);
			this.AddParameter("opponent_id", param.OpponentID);
			this.AddParameter("replay", param.Replay);
			this.AddParameter("room_id", param.RoomID);
			this.AddParameter("round", param.Round.ToString());
			this.AddParameter("round_win", param.RoundResult.ToString());

			// Clan IDs are optional: a null or empty ID leaves its key out of the request entirely
			// rather than sending an empty value.
			if ( !String.IsNullOrEmpty(param.PlayerClanID) )
				this.AddParameter("player_clan_id", param.PlayerClanID);
			if ( !String.IsNullOrEmpty(param.OpponentClanID) )
				this.AddParameter("opponent_clan_id", param.OpponentClanID);
		}
	}
}
