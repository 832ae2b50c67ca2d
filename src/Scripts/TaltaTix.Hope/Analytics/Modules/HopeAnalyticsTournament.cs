/*
 * Records clan tournament events for registration, round end, tournament end and reward claims,
 * each as a parameter dictionary sent to the AnalyticsManager singleton. Round and tournament
 * results are read from the ClanTournamentInfo that is passed in, and clan strength is read from
 * the ClanSystem singleton's PlayerClan when the event is built, so that clan must be available.
 * Both reward-claim events share AddClaimRewardParameters, so they report the same currency and
 * loot box fields.
 */
using System.Collections.Generic;
using TaltaTix.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.Utilities;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.Modules
{
    public class HopeAnalyticsTournament : BaseHopeAnalyticsModule
    {
        public HopeAnalyticsTournament()
        {
        }

        public void LogTournamentRegisteration(string clanID, string tournamentID)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "ClanID".ToLowerFirstCharacter(), clanID },
                    { "tournamentID", tournamentID }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("tournamentRegistered", parameters);
            });
        }

        public void LogTournamentRoundEnded(string clanID, string tournamentID, ClanTournamentInfo tournamentInfo)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "ClanID".ToLowerFirstCharacter(), clanID },
                    { "tournamentID", tournamentID },
                    { "mvpPlayerID", tournamentInfo.GetCurrentRoundMVPPlayerID() },
                    { "clanStrength", Singleton<ClanSystem>.Instance.PlayerClan.GetClanPvpRating() },
                    { "contributedPoints", tournamentInfo.GetLastRoundContributedPoints() },
                    { "battleResult", GetBattleResultAnalyticEnum(tournamentInfo.GetLastRoundResult()).Value},
                    { "playerContributedPoints", tournamentInfo.GetPlayerPreviousRoundContributed() }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("tournamentRoundEnded", parameters);
            });
        }

        public void LogTournamentEnded(string clanID, string tournamentID, ClanTournamentInfo tournamentInfo)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "ClanID".ToLowerFirstCharacter(), clanID },
                    { "tournamentID", tournamentID },
                    { "mvpPlayerID", tournamentInfo.TournamentEndedMVP.PlayerID },
                    { "clanStrength", Singleton<ClanSystem>.Instance.PlayerClan.GetClanPvpRating() },
                    { "contributedPoints", tournamentInfo.GetTotalTournamentScore() },
                    { "winCount", tournamentInfo.GetTournamentTotalRoundResultCount(Battle.BattleWinState.Win) },
                    { "loseCount", tournamentInfo.GetTournamentTotalRoundResultCount(Battle.BattleWinState.Lose) }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("tournamentEnded", parameters);
            });
        }

        public void LogClaimTournamentRoundReward(string clanID, string tournamentID, TournamentRewardData rewardData)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "ClanID".ToLowerFirstCharacter(), clanID },
                    { "tournamentID", tournamentID }
                };

                AddClaimRewardParameters(parameters, rewardData);

                Singleton<AnalyticsManager>.Instance.LogEvent("tournamentClaimRoundEndedReward", parameters);
            });
        }

        public void LogClaimTournamentEndedReward(string clanID, string tournamentID, TournamentRewardData rewardData)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "ClanID".ToLowerFirstCharacter(), clanID },
                    { "tournamentID", tournamentID }
                };

                AddClaimRewardParameters(parameters, rewardData);

                Singleton<AnalyticsManager>.Instance.LogEvent("tournamentClaimEndedReward", parameters);
            });
        }

        /// <summary>
        /// Both currency changes are always added, even when they are zero. The loot box fields are
        /// added only when LootBoxes is not null: three boxes give the first box's ID and an amount
        /// of 3, and an empty array gives an amount of 0 with no ID.
        /// </summary>
        void AddClaimRewardParameters(Dictionary<string, object> parameters, TournamentRewardData rewardData)
        {
            parameters.Add("softCurrencyChange", rewardData.SoftCurrency);
            parameters.Add("hardCurrencyChange", rewardData.HardCurrency);

            if (rewardData.LootBoxes != null)
            {
                if (rewardData.LootBoxes.Length > 0)
                {
                    parameters.Add("lootBoxID", rewardData.LootBoxes[0].LootBoxGameDataID);
                }
                parameters.Add("lootBoxAmount", rewardData.LootBoxes.Length);
            }
        }

        /// <summary>
        /// Converts the battle win state with FromWinState, and its Value is what goes into the
        /// battleResult parameter.
        /// </summary>
        AnalyticsEnum.BattleResult GetBattleResultAnalyticEnum(Battle.BattleWinState winState)
        {
            return AnalyticsEnum.BattleResult.FromWinState(winState);
        }
    }
}
