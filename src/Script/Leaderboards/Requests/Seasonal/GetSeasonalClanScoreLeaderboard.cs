/*
 * Asks for the seasonal clan score leaderboard, using the clan base for the rank window and naming
 * the seasonal action and the response model that files its rows under the tournament clan type.
 */
using TaltaTix.Backend;
using System;

namespace TaltaTix.Hope.Leaderboard
{
    public class GetSeasonalClanScoreLeaderboardRequest : BaseClanScoreLeaderboardRequest
    {
        public GetSeasonalClanScoreLeaderboardRequest(Params args, Action<Response> response) : base(args, response)
        { }

        public override Type ModelDataType
        {
            get
            {
                return typeof(SeasonalClanScoreLeaderboardResponse);
            }
        }

        public override string ActionName
        {
            get
            {
                return "get_seasonal_clan_score_leaderboard";
            }
        }
    }
}
