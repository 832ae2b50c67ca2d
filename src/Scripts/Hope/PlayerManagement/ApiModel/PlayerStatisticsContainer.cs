/*
 * Holds a player's lifetime statistics from JSON inside a container that can swap the whole set;
 * UpdateFightsCount refreshes only the fight counters.
 */
using Newtonsoft.Json;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerStatistics
    {
        [JsonProperty("games_won")]
        public int GamesWon { get; set; }

        [JsonProperty("flawless")]
        public int Flawless { get; set; }

        [JsonProperty("close_call")]
        public int CloseCall { get; set; }

        [JsonProperty("pvp_rating_high")]
        public int PvpRatingHigh { get; set; }

        [JsonProperty("cards_found")]
        public int CardsFound { get; set; }

        [JsonProperty("lifetime_equipment_count")]
        public int EquipmentFound { get; set; }

        [JsonProperty("total_donations")]
        public int TotalDonations { get; set; }

        /// <summary>
        /// Nullable and private, so a missing or null JSON value reads as 0 through TotalAIMatches.
        /// </summary>
        [JsonProperty("total_ai_matches")]
        private int? totalAIMatches;

        public int TotalAIMatches
        {
            get { return totalAIMatches ?? 0; }
        }

        [JsonProperty("damage_done_high")]
        public int DamageDoneHigh { get; set; }

        [JsonProperty("damage_avoided_high")]
        public int DamageAvoidedHigh { get; set; }

        [JsonProperty("sword_shield_fights")]
        public int SwordShieldFights { get; set; }

        [JsonProperty("long_sword_fights")]
        public int LongSwordFights { get; set; }

        [JsonProperty("great_weapon_fights")]
        public int GreatWeaponFights { get; set; }

        [JsonProperty("average_stamina")]
        public float AverageStamina { get; set; }

        /// <summary>
        /// Sums the three weapon fight counts; for example, 3 + 4 + 5 gives 12.
        /// </summary>
        public int TotalFights => SwordShieldFights + LongSwordFights + GreatWeaponFights;

        /// <summary>
        /// Copies only the weapon fight counts and the AI match total; wins, records and other
        /// stats keep their current values.
        /// </summary>
        public void UpdateFightsCount(PlayerStatistics updatedData)
        {
            SwordShieldFights = updatedData.SwordShieldFights;
            LongSwordFights = updatedData.LongSwordFights;
            GreatWeaponFights = updatedData.GreatWeaponFights;

            totalAIMatches = updatedData.TotalAIMatches;
        }
    }

    public class PlayerStatisticsContainer
    {
        [JsonProperty("stats")]
        public PlayerStatistics Stats { get; private set; }

        /// <summary>
        /// Replaces the reference, so code that holds the previous Stats object keeps the old
        /// values.
        /// </summary>
        public void UpdateStats(PlayerStatistics stats)
        {
            Stats = stats;
        }
    }
}
