/*
 * Holds game-wide tuning values read from JSON through Newtonsoft.Json. They cover stamina, range
 * and damage, and also clan, quest, chat, tournament, notification and link settings. Each
 * property is filled by the serializer through its JsonProperty key and has a private setter, so
 * other code can only read it. Values marked with StringFPConverter become TrueSync FP fixed-point
 * numbers, while the rest keep plain numeric or string types. Two helpers derive values from the
 * loaded data: one maps a weapon type to its default preview ID through a lazily built cache, and
 * one computes the next daily fast-forward reset from the backend's server time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.Utilities;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// Json.NET can assign the private setters because every property carries JsonProperty. A key
    /// missing from the JSON leaves its property at the type's default value, such as 0 or null,
    /// and no error is raised here.
    /// </summary>
    public class GameConfig
    {
        [JsonProperty("presets")]                                public int Presets { get; private set; }
        [JsonProperty("preset_card_amount")]                     public int PresetCardAmount { get; private set; }
        [JsonProperty("equip_preset_amount")]                    public int PresetEquipmentAmount { get; private set; }
        [JsonProperty("male_skeleton_name")]                     public string MaleSkeletonName { get; private set; }
        [JsonProperty("female_skeleton_name")]                   public string FemaleSkeletonName { get; private set; }
        /// <summary>
        /// Stamina, duration, range and damage values go through StringFPConverter into TrueSync
        /// FP. FP is a fixed-point type, so arithmetic on these values gives the same result on
        /// every device, unlike float.
        /// </summary>
        [JsonProperty("stamina_ratio")]
        [JsonConverter(typeof(StringFPConverter))]               public FP StaminaRatioFP { get; private set; }
        [JsonProperty("max_stamina")]
        [JsonConverter(typeof(StringFPConverter))]               public FP StaminaMaxFP { get; private set; }
        [JsonProperty("knockdown_duration")]
        [JsonConverter(typeof(StringFPConverter))]               public FP KnockdownDuration { get; private set; }
        /// <summary>
        /// Both clan cooldowns are doubles, unlike most timing fields in this class, which are
        /// ints.
        /// </summary>
        [JsonProperty("join_clan_cooldown")]                     public double JoinClanCooldown { get; private set; }
        [JsonProperty("kick_out_clan_cooldown")]                 public double KickOutClanCooldown { get; private set; }
        [JsonProperty("start_stamina")]
        [JsonConverter(typeof(StringFPConverter))]               public FP StaminaStartFP { get; private set; }
        [JsonProperty("limit_pvp_reward")]                       public int LimitPVPReward { get; private set; }
        [JsonProperty("max_common_card")]                        public int MaxCommonCard { get; private set; }
        [JsonProperty("max_uncommon_card")]                      public int MaxUncommonCard { get; private set; }
        [JsonProperty("max_rare_card")]                          public int MaxRareCard { get; private set; }
        [JsonProperty("max_legendary_card")]                     public int MaxLegendaryCard { get; private set; }
        [JsonProperty("max_players_in_clan")]                    public int MaxPlayerInClan { get; private set; }
        /// <summary>
        /// Json.NET converts the JSON object's property names into int keys. A key that is not
        /// numeric makes deserialization fail.
        /// </summary>
        [JsonProperty("cards_max_limit")]                        public Dictionary<int, int> CardsMaxLimit { get; private set; }

        [JsonProperty("initial_inventory_slot")]                 public int InitialInventorySlot { get; private set; }
        [JsonProperty("round_duration")]
        [JsonConverter(typeof(StringFPConverter))]               public FP RoundDurationFP { get; private set; }
        [JsonProperty("overtime_duration")]
        [JsonConverter(typeof(StringFPConverter))]               public FP OvertimeDurationFP { get; private set; }
        [JsonProperty("overtime_stamina_ratio")]
        [JsonConverter(typeof(StringFPConverter))]               public FP OvertimeStaminaRatioFP { get; private set; }
        [JsonProperty("overtime_animation_speed_increase")]
        [JsonConverter(typeof(StringFPConverter))]               public FP OvertimeAnimationSpeedIncreaseFP { get; private set; }
        [JsonProperty("overtime_hp_reduction")]
        [JsonConverter(typeof(StringFPConverter))]               public FP OvertimeHPReductionFP { get; private set; }
        [JsonProperty("max_range")]
        [JsonConverter(typeof(StringFPConverter))]               public FP PlayersMaxRangeFP { get; private set; }
        [JsonProperty("default_range")]
        [JsonConverter(typeof(StringFPConverter))]               public FP PlayersDefaultRangeFP { get; private set; }
        [JsonProperty("get_in_range")]
        [JsonConverter(typeof(StringFPConverter))]               public FP PlayersGetInRangeFP { get; private set; }
        [JsonProperty("base_damage_min")]
        [JsonConverter(typeof(StringFPConverter))]               public FP BaseDamageMinFP { get; private set; }
        [JsonProperty("base_damage_max")]
        [JsonConverter(typeof(StringFPConverter))]               public FP BaseDamageMaxFP { get; private set; }
        [JsonProperty("close_call_round")]
        [JsonConverter(typeof(StringFPConverter))]              public FP CloseCallValueFP { get; private set; }
        /// <summary>
        /// This is a plain float, not FP, so it is read as an ordinary JSON number without
        /// StringFPConverter.
        /// </summary>
        [JsonProperty("offset_x")]
        public float PlayerOffsetX { get; private set; }
        [JsonProperty("quest_fast_forward_limit")]            public int QuestFastForwardLimit { get; private set; }
        [JsonProperty("quest_fast_forward_time")]             public int QuestFastForwardTime { get; private set; }
        [JsonProperty("quest_fast_forward_price")]            public int QuestFastForwardPrice { get; private set; }
        [JsonProperty("quest_slot")]                          public int QuestSlotLimit { get; private set; }
        [JsonProperty("reroll_cooldown")]                     public int RerollCoolDown { get; private set; }
        [JsonProperty("free_loot_box_cooldown")]              public int FreeLootBoxCooldown { get; private set; }
        [JsonProperty("free_loot_box_claim_notification")]    public int FreeLootBoxClaimReminderNotificationTime { get; private set; }
        [JsonProperty("free_loot_box_return_notification")]   public int FreeLootBoxReturnReminderNotificationTime { get; private set; }
        [JsonProperty("tailor_shop_price")]    public int TailorShopPrice { get; private set; }
        /// <summary>
        /// The AI equipment values are kept as raw strings; nothing in this class parses them.
        /// </summary>
        [JsonProperty("ai_equipment_weapon_value")]    public string AiEquipmentWeaponStatsValue { get; private set; }
        [JsonProperty("ai_equipment_armor_value")]     public string AIEquipmentArmorStatsValue { get; private set; }
        [JsonProperty("tutorial_card_level")]          public int TutorialCardLevel { get; private set; }
        [JsonProperty("combat_tutorial_start_stamina")]          public int TutorialStartStamina { get; private set; }
        [JsonProperty("common_card_donate_currency")]            public int CommonCardDonationCurrencyRewardAmount { get; private set; }
        [JsonProperty("uncommon_card_donate_currency")]          public int UncommonCardDonationCurrencyRewardAmount { get; private set; }
        [JsonProperty("rare_card_donate_currency")]              public int RareCardDonationCurrencyRewardAmount { get; private set; }
        [JsonProperty("legendary_card_donate_currency")]         public int LegendaryCardDonationCurrencyRewardAmount { get; private set; }
        [JsonProperty("chat_max_characters")]                    public int ChatMessageMaxCharacters  { get; private set; }
        [JsonProperty("chat_message_limit_time")]                public int ChatMessageLimitTime { get; private set; }
        [JsonProperty("chat_message_limit_count")]               public int ChatMessageLimitCount { get; private set; }
        [JsonProperty("create_clan_price_soft")]                 public int CreateClanPriceSoft { get; private set; }
        [JsonProperty("clan_unlock_level")]                      public int ClanUnlockLevel { get; private set; }
        [JsonProperty("shuffled_turns")]                         public int ShuffledTurns { get; private set; }
        [JsonProperty("queued_turns")]                           public int QueuedTurns { get; private set; }
        /// <summary>
        /// This is a long, so a lifetime beyond int range is read without overflow.
        /// </summary>
        [JsonProperty("default_notification_life_time")]         public long DefaultNotificationLifeTime { get; private set; }
        /// <summary>
        /// These three preview IDs are the only values GetDefaultWeaponIDByWeaponType can return.
        /// They are copied into its cache on the first call.
        /// </summary>
        [JsonProperty("default_ls_preview")]                     public string DefaultLongSwordPreview { get; private set; }
        [JsonProperty("default_ss_preview")]                     public string DefaultSwordAndShieldPreview { get; private set; }
        [JsonProperty("default_gw_preview")]                     public string DefaultGreatWeaponPreview { get; private set; }
        [JsonProperty("social_share_title")]                     public string SocialShareTitle { get; private set; }
        [JsonProperty("social_share_description")]               public string SocialShareDescription { get; private set; }
        [JsonProperty("social_share_redirect")]                  public string SocialShareRedirect { get; private set; }
        [JsonProperty("tournament_clan_member_requirement")]     public int TournamentClanMemberRequirement { get; private set; }
        [JsonProperty("fast_forward_tutorial_quest_id")]         public string FastForwardTutorialQuestID { get; private set; }
        /// <summary>
        /// The hour offset from server-day midnight at which GetFastForwardResetTime places the
        /// daily reset.
        /// </summary>
        [JsonProperty("fast_forward_reset_time")]                public int FastForwardResetTime { get; private set; }
        [JsonProperty("clan_inactive_player")]                   public int ClanInactivePlayerTime { get; private set; }
        [JsonProperty("preload_timeout")]                        public float PreloadTimeout { get; private set; }
        [JsonProperty("news_popup_pvp_rank")]                    public int NewsPopupPVPRank { get; private set; }
        [JsonProperty("tournament_processing_time")]             public int TournamentProcessingTime { get; private set; }
        [JsonProperty("tournament_leaderboard_amount")]          public int TournamentLeaderboardAmount { get; private set; }
        [JsonProperty("clan_name_min_length")]                   public int ClanNameMinLength { get; private set; }
        [JsonProperty("clan_name_max_length")]                   public int ClanNameMaxLength { get; private set; }
        [JsonProperty("clan_desc_min_length")]                   public int ClanDescriptionMinLength { get; private set; }
        [JsonProperty("clan_desc_max_length")]                   public int ClanDescriptionMaxLength { get; private set; }
        [JsonProperty("tournament_about_to_start_notification")] public int TournamentAboutToStartNotificationTime { get; private set; }
        [JsonProperty("tournament_about_to_end_notification")]   public int TournamentRoundAboutToEndNotificationTime { get; private set; }
        [JsonProperty("terms_url")]                              public string TermsURL { get; private set; }
        [JsonProperty("privacy_url")]                            public string PrivacyURL { get; private set; }
        [JsonProperty("help_url")]                               public string HelpURL { get; private set; }
        [JsonProperty("store_android")]                               public string StoreAndroid { get; private set; }
        [JsonProperty("store_ios")]                              public string StoreIOS { get; private set; }
		[JsonProperty("battle_timeout")]                         public int BattleTimeout { get; private set; }
        [JsonProperty("menu_timeout")]                           public int MenuTimeout { get; private set; }
        
        /// <summary>
        /// A lazy cache from weapon type to default preview ID. It stays null until the first
        /// lookup.
        /// </summary>
        private Dictionary<WeaponType, string> defaultWeaponTypeDict;

        public string GetDefaultWeaponIDByWeaponType(WeaponType weaponType)
        {
            // The cache is built only once, on the first call. It copies the three preview strings
            // as they stand at that moment.
            if (defaultWeaponTypeDict == null)
            {
                defaultWeaponTypeDict = new Dictionary<WeaponType, string>();
                defaultWeaponTypeDict.Add(WeaponType.LongSword, DefaultLongSwordPreview);
                defaultWeaponTypeDict.Add(WeaponType.GreatWeapon, DefaultGreatWeaponPreview);
                defaultWeaponTypeDict.Add(WeaponType.SwordAndShield, DefaultSwordAndShieldPreview);
            }

            // This indexer throws KeyNotFoundException for any WeaponType other than the three
            // added above. If a preview key was missing from the JSON, the lookup returns null
            // instead of throwing.
            return defaultWeaponTypeDict[weaponType];
        }

        public DateTime GetFastForwardResetTime()
        {
            // The backend's server time is converted by TimeManager, so the reset follows the
            // server clock, not the device clock.
            DateTime currentTime = TimeManager.ConvertTimestampToDateTime(MonoSingleton<BackendService>.Instance.ServerTime);
            int cooldown = FastForwardResetTime;
            // Date strips the time of day, giving midnight of the current server day plus
            // FastForwardResetTime hours. A value of 24 or more lands on a later day and is
            // returned unchanged by the check below.
            DateTime resetTime = currentTime.Date.AddHours(cooldown);
            // If today's reset has passed or is exactly now, the reset moves forward one day. With
            // 4, at 10:30 the result is tomorrow 04:00, and at 02:00 it is today 04:00. With 0,
            // midnight is never later than now, so the result is always the next midnight.
            if (resetTime <= currentTime)
            {
                resetTime = resetTime.AddDays(1);
            }
            return resetTime;
        }
    }
}
