/*
 * Holds one live-ops clan tournament read from JSON and answers schedule and reward questions from
 * it. Its timeline runs from registration start and end to tournament start, then RoundAmount
 * rounds of RoundDuration hours each; the phase, round and time-remaining methods measure it
 * against BackendService server time, and the last TournamentProcessingTime minutes of each round
 * count as processing. Reward tables are built on first request, the battle table from this
 * object's fields and the round and end tables from game data plus the player's PVP rank, and are
 * then cached. After deserialization a hook splits the comma-separated text fields into arrays.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using static TaltaTix.Hope.UserAuthentication.PVPRank;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class TournamentDataLiveOps : ResponseData
    {
        [JsonProperty("tournament_id")] public string TournamentID { get; private set; }
        [JsonProperty("localization_name")] public string LocalizationName { get; private set; }
        [JsonProperty("localization_story")] public string LocalizationStory { get; private set; }

        [JsonProperty("tournament_banner")] public string BannerURL { get; private set; }
        [JsonProperty("tournament_banner_black")] public string BannerBlackURL { get; private set; }

        [JsonProperty("tournament_start_date")]
        public DateTime StartDate { get; private set; }

        [JsonProperty("registration_start_date")]
        public DateTime RegistrationStartDate { get; private set; }

        [JsonProperty("registration_end_date")]
        public DateTime RegistrationEndDate { get; private set; }

        /// <summary>
        /// RoundDuration is in hours, since every date calculation below passes it to AddHours, and
        /// a fractional value such as 1.5 works.
        /// </summary>
        [JsonProperty("round_amount")] public int RoundAmount { get; private set; }
        [JsonProperty("round_duration")] public float RoundDuration { get; private set; }

        /// <summary>
        /// Comma-separated text; TournamentRewards is split from it after deserialization and stays
        /// null when this text is null or empty.
        /// </summary>
        [JsonProperty("tournament_reward")] public string TournamentRewardsRaw { get; private set; }
        public string[] TournamentRewards { get; private set; }

        /// <summary>
        /// RoundRewards is split from this text in the same way and stays null when it is empty.
        /// </summary>
        [JsonProperty("round_reward")] public string RoundRewardsRaw { get; private set; }
        public string[] RoundRewards { get; private set; }

        [JsonProperty("battle_win_reward")] public int BattleWinReward { get; private set; }
        [JsonProperty("battle_lose_reward")] public int BattleLoseReward { get; private set; }
        [JsonProperty("battle_draw_reward")] public int BattleDrawReward { get; private set; }

        [JsonProperty("rules")] public string Rules { get; private set; }
        [JsonProperty("special_mode")] public string SpecialModes { get; private set; }

        public string[] RulesID { get; private set; }
        public string[] SpecialModesID { get; private set; }

        [JsonProperty("scene")] public PVPRank.PVPScene Scene { get; private set; }

        [JsonProperty("max_clan_battle")] public int MaxClanBattlePerRound { get; private set; }
        [JsonProperty("max_player_battle")] public int MaxPlayerBattlePerRound { get; private set; }

        [JsonProperty("min_battle_required")]
        public int MinBattleRequired { get; private set; }
        
        [JsonProperty("min_round_required")]
        public int MinRoundRequired { get; private set; }

        [JsonProperty("mvp_reward_multiplier")]
        public int MVPRewardMultiplier { get; private set; }

        /// <summary>
        /// Caches for the three reward getters; each stays null until its getter's first call and
        /// is never rebuilt afterwards.
        /// </summary>
        private Dictionary<BattleWinState, int> tournamentBattleReward;
        private Dictionary<BattleWinState, TournamentRewardInfo> roundResultReward;
        private Dictionary<int, TournamentRewardInfo> tournamentEndReward;

        #region GameData

        public Dictionary<BattleWinState, int> GetBattleResultReward()
        {
            if (tournamentBattleReward == null)
            {
                // Built on the first call from the three battle reward fields; later calls return
                // the same dictionary.
                tournamentBattleReward = new Dictionary<BattleWinState, int>();
                tournamentBattleReward.Add(BattleWinState.Win, BattleWinReward);
                tournamentBattleReward.Add(BattleWinState.Lose, BattleLoseReward);
                tournamentBattleReward.Add(BattleWinState.Draw, BattleDrawReward);
            }

            return tournamentBattleReward;
        }

        public Dictionary<BattleWinState, TournamentRewardInfo> GetRoundResultReward()
        {
            if (roundResultReward == null)
            {
                // Keyed by each game data row's BattleResult, so two rows with the same result
                // make Add throw.
                roundResultReward = new Dictionary<BattleWinState, TournamentRewardInfo>();

                // The rows come from GameAuthentication's GameData, which must be loaded before
                // the first call.
                var data = GameAuthentication<PlayerData, GameData>.Instance.GameData.TournamentRoundRewardLiveOps;

                foreach (var d in data)
                {
                    // GetRewardInfo reads the player's PVP rank at this moment, and the result is
                    // cached, so a later rank change does not show up in this dictionary.
                    roundResultReward.Add(d.BattleResult, GetRewardInfo(d));
                }
            }

            return roundResultReward;
        }

        public Dictionary<int, TournamentRewardInfo> GetTournamentEndReward()
        {
            if (tournamentEndReward == null)
            {
                tournamentEndReward = new Dictionary<int, TournamentRewardInfo>();

                var data = GameAuthentication<PlayerData, GameData>.Instance.GameData.TournamentEndRewardLiveOps;

                foreach (var d in data)
                {
                    // Keeps only win counts that the rounds can reach: with RoundAmount 3, rows
                    // for 0 to 3 wins stay and a row for 4 is dropped; two rows with the same
                    // WinCount make Add throw.
                    if (d.WinCount <= RoundAmount)
                        tournamentEndReward.Add(d.WinCount, GetRewardInfo(d));
                }
            }

            return tournamentEndReward;
        }

        public TimeSpan GetPhaseTimeRemaining(TournamentPhase phase)
        {
            // Each case is a plain subtraction from server time, so a boundary that has already
            // passed gives a negative span rather than zero.
            System.DateTime currentDateTime = BackendService.Instance.ServerDateTime;
            switch (phase)
            {
                case TournamentPhase.WaitingRegistration:
                    return RegistrationStartDate - currentDateTime;
                case TournamentPhase.Registration:
                    return RegistrationEndDate - currentDateTime;
                case TournamentPhase.WaitingTournament:
                    return StartDate - currentDateTime;
                case TournamentPhase.RoundBattle:
                    // The battle window closes TournamentProcessingTime minutes before the round
                    // ends; with 24-hour rounds, round 2 and 30 minutes, that is start plus 47.5
                    // hours.
                    int processBefore = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.TournamentProcessingTime;
                    return StartDate.AddHours(RoundDuration * GetCurrentRound()).AddMinutes(-processBefore) - currentDateTime;
                case TournamentPhase.RoundProcessing:
                    // Processing lasts until the round's full end, start plus round number times
                    // duration.
                    return StartDate.AddHours(RoundDuration * GetCurrentRound()) - currentDateTime;
                case TournamentPhase.TournamentEnd:
                    return StartDate.AddHours(RoundDuration * RoundAmount) - currentDateTime;
                default:
                    return TimeSpan.Zero;
            }
        }

        public TournamentPhase GetTournamentPhase()
        {
            System.DateTime currentDateTime = BackendService.Instance.ServerDateTime;
            
            // Checks run in timeline order and the first match wins; a boundary instant belongs to
            // the earlier phase, so at the exact registration start the phase is still
            // WaitingRegistration.
            if ((currentDateTime - RegistrationStartDate) <= TimeSpan.Zero) return TournamentPhase.WaitingRegistration;
            if ((currentDateTime - RegistrationEndDate) <= TimeSpan.Zero) return TournamentPhase.Registration;
            if ((currentDateTime - StartDate) <= TimeSpan.Zero) return TournamentPhase.WaitingTournament;
            // Within the rounds, a round whose battle window has closed counts as processing.
            // Example: 3 rounds of 24 hours and 30 processing minutes; at start plus 30 hours the
            // round is 2 with 17.5 hours left, so RoundBattle; at start plus 47 hours 45 minutes
            // the window closed 15 minutes ago, so RoundProcessing.
            if ((currentDateTime - GetTournamentEndDate()) <= TimeSpan.Zero)
            {
                if (GetCurrentRoundTimeRemaining() <= TimeSpan.Zero) return TournamentPhase.RoundProcessing;
                return TournamentPhase.RoundBattle;
            }

            if ((currentDateTime - GetTournamentEndDate()) > TimeSpan.Zero) return TournamentPhase.TournamentEnd;

            Debug.LogAssertion("Tournament phase not found");

            return TournamentPhase.None;
        }

        public int GetCurrentRound()
        {
            System.DateTime startTournament = StartDate;
            System.TimeSpan diffTime = BackendService.Instance.ServerDateTime - startTournament;
            // Whole rounds elapsed plus one, in float hours: 30 hours into 24-hour rounds gives
            // floor(1.25) + 1 = 2; RoundDuration is assumed to be positive.
            int currentRound = Mathf.FloorToInt((float) diffTime.TotalHours / RoundDuration) + 1;
            // Clamping keeps the result within 1 to RoundAmount, so times before the start count
            // as round 1 and times after the end count as the last round.
            return Mathf.Clamp(currentRound, 1, RoundAmount);
        }

        public TimeSpan GetCurrentRoundTimeRemaining()
        {
            System.DateTime startTournament = StartDate;
            // From the current round's end the processing minutes are subtracted; the result goes
            // negative once processing begins, which GetTournamentPhase reads as RoundProcessing.
            System.DateTime currentTournamentRoundEnd = startTournament.AddHours(GetCurrentRound() * RoundDuration);
            int processBefore = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.TournamentProcessingTime;
            return currentTournamentRoundEnd.AddMinutes(-processBefore) - BackendService.Instance.ServerDateTime;
        }

        /// <summary>
        /// Round reward: the lootbox is looked up by the Tournament category and the current
        /// player's PVP rank, amount and soft currency come from the row, and hard currency is 0.
        /// </summary>
        private TournamentRewardInfo GetRewardInfo(TournamentRoundRewardLiveOps data)
        {
            int rank = PlayerManagement.CurrentPlayer.Profile.GetPVPRank().Rank;
            GameDataLootbox lootBox = GameAuthentication<PlayerData, GameData>.Instance.GameData
                                                                              .GetGameDataLootBoxByCategoryAndRank(
                                                                                   LootBoxCategory.Tournament,
                                                                                   rank);

            return new TournamentRewardInfo(lootBox, data.RewardAmount, data.SoftCurrency, 0);
        }

        /// <summary>
        /// End reward: the same lootbox lookup by rank, with amount, soft currency and hard
        /// currency taken from the row; the row's RewardID and RewardCategory are not read.
        /// </summary>
        private TournamentRewardInfo GetRewardInfo(TournamentEndRewardLiveOps data)
        {
            int rank = PlayerManagement.CurrentPlayer.Profile.GetPVPRank().Rank;
            GameDataLootbox lootBox = GameAuthentication<PlayerData, GameData>.Instance.GameData
                                                                              .GetGameDataLootBoxByCategoryAndRank(
                                                                                   LootBoxCategory.Tournament,
                                                                                   rank);

            return new TournamentRewardInfo(lootBox, data.RewardAmount, data.SoftCurrency, data.HardCurrency);
        }

        public DateTime GetTournamentEndDate()
        {
            // Start plus all rounds, so 3 rounds of 24 hours end 72 hours after StartDate.
            DateTime end = StartDate.AddHours(RoundDuration * RoundAmount);
            return end;
        }

        #endregion

        #region JSON

        /// <summary>
        /// Runs after Json.NET has filled the properties, turning each raw list into an array.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Each list follows the same rule: all spaces are removed before splitting, so "a,
            // b,c" gives a, b and c, a trailing comma leaves an empty last entry, and a null or
            // empty source leaves the array null.
            if (!string.IsNullOrEmpty(Rules))
            {
                RulesID = Rules.Replace(" ", string.Empty).Split(',');
            }

            if (!string.IsNullOrEmpty(SpecialModes))
            {
                SpecialModesID = SpecialModes.Replace(" ", string.Empty).Split(',');
            }

            if (!string.IsNullOrEmpty(TournamentRewardsRaw))
            {
                TournamentRewards = TournamentRewardsRaw.Replace(" ", string.Empty).Split(',');
            }

            if (!string.IsNullOrEmpty(RoundRewardsRaw))
            {
                RoundRewards = RoundRewardsRaw.Replace(" ", string.Empty).Split(',');
            }
        }

        #endregion
    }

    /// <summary>
    /// Resolved reward for a round result or a win count: a lootbox game data entry with an amount
    /// plus soft and hard currency, all stored as long.
    /// </summary>
    public class TournamentRewardInfo
    {
        public TournamentRewardInfo(GameDataLootbox lootBox, long lootBoxAmount, long softCurrency, long hardCurrency)
        {
            LootBoxReward = lootBox;
            LootBoxAmount = lootBoxAmount;
            SoftCurrency = softCurrency;
            HardCurrency = hardCurrency;
        }

        public GameDataLootbox LootBoxReward { get; private set; }
        public long LootBoxAmount { get; private set; }
        public long SoftCurrency { get; private set; }
        public long HardCurrency { get; private set; }
    }

    /// <summary>
    /// Game data row for the reward given per round result; it has no hard currency, so its
    /// TournamentRewardInfo gets 0.
    /// </summary>
    public class TournamentRoundRewardLiveOps
    {
        [JsonProperty("roundreward_id")] public string RoundRewardID { get; private set; }
        [JsonProperty("reward_desc")] public string Description { get; private set; }
        [JsonProperty("result")] public BattleWinState BattleResult { get; private set; }
        [JsonProperty("reward")] public RewardType RewardType { get; private set; }
        [JsonProperty("reward_id")] public string RewardID { get; private set; }
        [JsonProperty("reward_category")] public LootBoxCategory RewardCategory { get; private set; }
        [JsonProperty("reward_amount")] public int RewardAmount { get; private set; }
        [JsonProperty("soft_currency_reward")] public long SoftCurrency { get; private set; }
    }

    /// <summary>
    /// Game data row for the end-of-tournament reward at a given win count, kept only when WinCount
    /// is at most RoundAmount.
    /// </summary>
    public class TournamentEndRewardLiveOps
    {
        [JsonProperty("end_reward_id")] public string EndRewardID { get; private set; }
        [JsonProperty("reward_desc")] public string Description { get; private set; }
        [JsonProperty("win_count")] public int WinCount { get; private set; }
        [JsonProperty("reward")] public RewardType RewardType { get; private set; }
        [JsonProperty("reward_id")] public string RewardID { get; private set; }
        [JsonProperty("reward_category")] public LootBoxCategory RewardCategory { get; private set; }
        [JsonProperty("reward_amount")] public int RewardAmount { get; private set; }
        [JsonProperty("hard_currency_reward")] public long HardCurrency { get; private set; }
        [JsonProperty("soft_currency_reward")] public long SoftCurrency { get; private set; }
    }
}
