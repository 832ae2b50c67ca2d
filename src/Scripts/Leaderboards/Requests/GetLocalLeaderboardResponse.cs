/*
 * Reply model for the regional leaderboard. It reads player rows from "local_leaderboard" and
 * reports the same PVP player type as the global reply, so both are filed under that type.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.Leaderboard
{
    public class GetLocalLeaderboardResponse : BaseLeaderboardResponse
    {
        [JsonProperty("local_leaderboard")]
        LeaderboardPlayerItemData[] LeaderboardData { get; set; }

        public override LeaderboardType GetLeaderboardType()
        {
            return new LeaderboardType(LeaderboardTabType.PVP, LeaderboardDataType.Player);
        }

        public override BaseLeaderboardItemData[] GetLeaderboardDatas()
        {
            return LeaderboardData;
        }
    }
}
