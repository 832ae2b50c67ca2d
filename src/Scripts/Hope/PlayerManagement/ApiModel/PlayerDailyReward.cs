/*
 * Records one claimed daily reward from JSON and defines the kinds of daily reward as string enums
 * that carry a cooldown.
 */
using Newtonsoft.Json;
using System;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PlayerDailyReward
    {
        [JsonProperty("player_id")]
        public string PlayerID { get; private set; }

        [JsonProperty("reward_id")]
        public string RewardID { get; private set; }

        [JsonProperty("claimed_timestamp")]
        public DateTime ClaimedTimestamp { get; private set; }

        [JsonProperty("reward_order")]
        public int RewardOrder { get; private set; }
    }

    public class DailyRewardType : TaltaTix.Utilities.TAStringEnum<DailyRewardType>
    {
        public readonly int CooldownTime;

        private DailyRewardType(string value, int cooldown) : base(value)
        {
            CooldownTime = cooldown;
        }

        /// <summary>
        /// The cooldown is read from the game config once, when this type is first initialized.
        /// Game data must already be loaded at that point, and later config changes are not picked
        /// up.
        /// </summary>
        public static readonly DailyRewardType LootBox
            = new DailyRewardType("daily_lootbox", Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.FreeLootBoxCooldown);
    }
}
