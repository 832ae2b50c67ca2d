/*
 * Holds one AI behavior configuration row read from JSON; every setter is private, so values come
 * only from Newtonsoft reading the JsonProperty keys.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.Utilities;
using TrueSync;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// AI config properties
    /// </summary>
    public class AIConfig
    {
        [JsonProperty("ai_behavior_id")]
        public string AiBehaviorId { get; private set; }

        [JsonProperty("hp_min")]
        public long HpMin { get; private set; }

        [JsonProperty("hp_max")]
        public long HpMax { get; private set; }

        [JsonProperty("min_stamina")]
        public long MinStamina { get; private set; }

        [JsonProperty("attack_cooldown")]
        public long AttackCooldown { get; private set; }

        [JsonProperty("defense_cooldown")]
        public long DefenseCooldown { get; private set; }

        [JsonProperty("support_cooldown")]
        public long SupportCooldown { get; private set; }

        [JsonProperty("player_idle_timeout")]
        public long PlayerIdleTimeout { get; private set; }

        /// <summary>
        /// Nullable, unlike the other numeric settings: a missing or null column leaves null, which
        /// callers can tell apart from an explicit 0.
        /// </summary>
        [JsonProperty("init_stamina")]
        public long? InitStamina { get; private set; }

        [JsonProperty("init_cooldown")]
        public long? InitCooldown { get; private set; }

        /// <summary>
        /// Read through StringFPConverter into a TrueSync FP; the key must match the table column
        /// exactly as spelled here.
        /// </summary>
        [JsonProperty("damage_buff_theshold")]
        [JsonConverter(typeof(StringFPConverter))]
        public FP DamageBuffThreshold { get; private set; }
    }
}
