/*
 * Requests the seasonal player score leaderboard. It sends only the position window, with no
 * player ID, and is answered with SeasonalPlayerScoreLeaderbordResponse.
 */
using TaltaTix.Backend;
using System;

namespace TaltaTix.Hope.Leaderboard
{
    public class GetSeasonalPlayerScoreLeaderboardRequest : GameRequest
    {
        public struct Params
        {
            public int InitialPosition;
            public int LastPosition;
        }

        public GetSeasonalPlayerScoreLeaderboardRequest(Params args, Action<Response> response) : base(response)
        {
            // Positions go as strings under the same parameter names the clan requests use.
            AddParameter("initial_position", args.InitialPosition.ToString());
            AddParameter("last_position", args.LastPosition.ToString());
        }

        public override Type ModelDataType
        {
            get
            {
                return typeof(SeasonalPlayerScoreLeaderbordResponse);
            }
        }

        public override string ActionName
        {
            get
            {
                return "get_seasonal_player_score_leaderboard";
            }
        }
    }
}
