/*
 * Reply model for the seasonal player leaderboard. It reads rows from
 * "seasonal_player_score_leaderboard" and reports them as the tournament tab's player leaderboard.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.Leaderboard
{
    public class SeasonalPlayerScoreLeaderbordResponse : BaseLeaderboardResponse
    {
        [JsonProperty("seasonal_player_score_leaderboard")]
        public LeaderboardPlayerItemData[] LeaderboardPlayerItemData { get; private set; }

        public override BaseLeaderboardItemData[] GetLeaderboardDatas()
        {
            return LeaderboardPlayerItemData;
        }

        public override LeaderboardType GetLeaderboardType()
        {
            return new LeaderboardType(LeaderboardTabType.Tournament, LeaderboardDataType.Player);
        }
    }
}
