/*
 * Builds the tournament match-end call to the game server. It sends player id, room id, the
 * numeric win state, the full BattleResult statistics and the points earned, and parses the reply
 * into EndTournamentMatchData. EndPVPMatchRequestManager asserts that the room id is set before it
 * builds these parameters.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class EndTournamentMatchRequest : GameRequest
    {
        public struct Params
        {
            public string PlayerId;
            public int MatchResult;
            public string RoomId;
            public BattleResult Result;
            public int PointEarned;
        }

        public EndTournamentMatchRequest(Params args, Action<Response> response) : base(response)
        {
            Debug.Assert(!String.IsNullOrEmpty(args.PlayerId), "PlayerId must be set!");
            // MatchResult is the integer cast of BattleWinState, expected to be between 0 and 2.
            Debug.Assert(args.MatchResult >= 0 && args.MatchResult <= 2,
                "Match result out of range!");
            Debug.Assert(args.Result != null, "Stats must be set!");

            AddParameter("player_id", args.PlayerId);
            AddParameter("room_id", args.RoomId);
            AddParameter("match_res", args.MatchResult.ToString());
            AddParameter("battle_stats", args.Result);
            AddParameter("points_earned", args.PointEarned.ToString());
        }

        public override Type ModelDataType => typeof(EndTournamentMatchData);
        public override ConnectionType ConnectionType => ConnectionType.GameServer;

        public override string ActionName => "end_tournament_match";
    }
}
