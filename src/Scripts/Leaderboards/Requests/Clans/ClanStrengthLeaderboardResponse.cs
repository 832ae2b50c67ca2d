/*
 * Reply model for the clan strength leaderboard. Json.NET fills the clan rows from
 * "clan_strength_leaderboard", and the model reports them as the PVP tab's clan leaderboard.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.Leaderboard
{
    public class ClanStrengthLeaderboardResponse : BaseLeaderboardResponse
    {
        [JsonProperty("clan_strength_leaderboard")]
        public LeaderboardClanItemData[] ClanStrengthLeaderboardData { get; private set; }

        public override BaseLeaderboardItemData[] GetLeaderboardDatas()
        {
            return ClanStrengthLeaderboardData;
        }

        public override LeaderboardType GetLeaderboardType()
        {
            return new LeaderboardType(LeaderboardTabType.PVP, LeaderboardDataType.Clan);
        }
    }
}
