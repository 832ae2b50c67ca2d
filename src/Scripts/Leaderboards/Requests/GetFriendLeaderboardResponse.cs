/*
 * Reply model for the friend leaderboard. It reads player rows from "leaderboard" into a private
 * property Json.NET sets through JsonProperty, and reports them under the PVP player type.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.Leaderboard
{
    public class GetFriendLeaderboardResponse : BaseLeaderboardResponse
    {
        [JsonProperty("leaderboard")]
        LeaderboardPlayerItemData[] LeaderboardData { get; set; }

        public override BaseLeaderboardItemData[] GetLeaderboardDatas()
        {
            return LeaderboardData;
        }

        public override LeaderboardType GetLeaderboardType()
        {
            return new LeaderboardType(LeaderboardTabType.PVP, LeaderboardDataType.Player);
        }
    }
}
