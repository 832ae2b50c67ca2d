/*
 * Builds the request for a slice of the current tournament's score leaderboard, sending both
 * positions as decimal strings.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class RequestTournamentLeaderboard : Backend.GameRequest
    {
        public struct Params
        {
            public int InitialPosition;
            public int LastPosition;
        }

        public RequestTournamentLeaderboard(Params param, Action<Backend.Response> responseCallback) : base(responseCallback)
        {
            // Positions must rise strictly, so 0 and 50 pass while 10 and 10 trip the assert; the
            // values are sent either way.
            Debug.Assert(param.InitialPosition < param.LastPosition, "Last position must higher than initial position");
            this.AddParameter("initial_position", param.InitialPosition.ToString());
            this.AddParameter("last_position", param.LastPosition.ToString());
        }

        public override Type ModelDataType => typeof(TournamentLeaderboardData);

        public override string ActionName => "get_current_tournament_score_leaderboard";
    }
}
