/*
 * Reply model for the seasonal clan leaderboard. It reads clan rows from
 * "seasonal_clan_score_leaderboard" and reports them as the tournament tab's clan leaderboard.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.Leaderboard
{
    public class SeasonalClanScoreLeaderboardResponse : BaseLeaderboardResponse
    {
        [JsonProperty("seasonal_clan_score_leaderboard")]
        public LeaderboardClanItemData[] SeasonalClanScoreLeaderboardData { get; private set; }

        public override BaseLeaderboardItemData[] GetLeaderboardDatas()
        {
            return SeasonalClanScoreLeaderboardData;
        }

        public override LeaderboardType GetLeaderboardType()
        {
            return new LeaderboardType(LeaderboardTabType.Tournament, LeaderboardDataType.Clan);
        }
    }
}
