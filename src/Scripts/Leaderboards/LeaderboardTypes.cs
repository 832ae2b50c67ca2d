/*
 * Defines the base that every leaderboard reply model derives from, and the row types Json.NET
 * fills from backend fields. Each reply subclass overrides both base methods to expose its rows
 * and the leaderboard type they belong to; the base returns null for both. DataType lets consumers
 * tell player rows from clan rows.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.Clans;


namespace TaltaTix.Hope.Leaderboard
{
    public class BaseLeaderboardResponse : ResponseData
    {
        public virtual BaseLeaderboardItemData[] GetLeaderboardDatas()
        {
            return null;
        }

        public virtual LeaderboardType GetLeaderboardType()
        {
            return null;
        }
    }


    public abstract class BaseLeaderboardItemData
    {
        public abstract LeaderboardDataType DataType { get; }
    }

    public class LeaderboardPlayerItemData : BaseLeaderboardItemData
    {
        [JsonProperty("player_id")]
        public string PlayerId;
        [JsonProperty("level")]
        public int PlayerLevel;
        /// <summary>
        /// Nullable, so a row whose JSON lacks this field, or sets it to null, keeps null instead
        /// of 0.
        /// </summary>
        [JsonProperty("pvp_rating")]
        public int? PvpRating;
        [JsonProperty("name")]
        public string PlayerName;
        [JsonProperty("current_seasonal_player_total_score")]
        public int? CurrentSeasonalTotalScore;
        [JsonProperty("facebook_id")]
        public string FacebookId;

        public override LeaderboardDataType DataType
        {
            get
            {
                return LeaderboardDataType.Player;
            }
        }
    }

    public class LeaderboardClanItemData : BaseLeaderboardItemData
    {
        /// <summary>
        /// Json.NET writes these through their private setters because each carries JsonProperty.
        /// </summary>
        [JsonProperty("clan_id")]
        public string ClanID { get; private set; }
        [JsonProperty("clan_name")]
        public string ClanName { get; private set; }
        [JsonProperty("amount_members")]
        public int MemberCount { get; private set; }
        [JsonProperty("clan_badge")]
        public ClanBadgeData ClanBadge { get; private set; }
        [JsonProperty("current_strength")]
        public int CurrentClanStrength { get; private set; }
        /// <summary>
        /// These two are nullable on the same terms as the player scores.
        /// </summary>
        [JsonProperty("current_total_score_for_current_tournament")]
        public int? CurrentTournamentTotalScore { get; private set; }
        [JsonProperty("current_seasonal_clan_total_score")]
        public int? CurrentSeasonalClanTotalScore { get; private set; }

        public override LeaderboardDataType DataType
        {
            get
            {
                return LeaderboardDataType.Clan;
            }
        }
    }
}
