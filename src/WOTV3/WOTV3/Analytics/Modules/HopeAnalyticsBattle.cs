/*
 * Builds battle analytics events (matchmaking start and cancel, replay viewing, battle start,
 * per-card use and battle end) and sends them to the analytics manager's LogEvent. Each event
 * reads live state from the battle controller, gameplay manager, replay manager and player
 * profile. Every public method except OnMatchmakingSuccess runs its work inside SafeInvoke.Invoke.
 * State kept between calls includes matchmaking timestamps that LogBattleStart reads, the end time
 * and round count of logged cards, and per-player battle trackers created at the first round end
 * and cleared by LogBattleEnd. The expected order is matchmaking start and success, battle start,
 * card logging plus OnRoundEnded each round, then LogBattleEnd.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;

using TaltaTix.Hope.Analytics.Models;

using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Utilities;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Analytics;

namespace TaltaTix.Hope.Analytics.Modules
{
	public class HopeAnalyticsBattle : BaseHopeAnalyticsModule
	{
		#region Properties

		/// <summary>
		/// True only when a battle controller exists and its type is neither Replay nor None. Card,
		/// round and battle-end logging use it as a guard so they do nothing outside a live battle.
		/// </summary>
		private bool IsPlayingBattle()
		{
			if (!MonoSingleton<BattleController>.HasInstance) {
				return false;
			}
			var battleType = MonoSingleton<BattleController>.Instance.Type;
			return battleType != BattleType.Replay && battleType != BattleType.None;
		}

		private bool IsWatchingReplay()
		{
			if (!MonoSingleton<BattleController>.HasInstance) {
				return false;
			}

			return MonoSingleton<BattleController>.Instance.Type == BattleType.Replay;
		}

		/// <summary>
		/// A replay maps only to Tournament or Normal, using the replay data's tournament flag.
		/// Otherwise the live controller's type is converted, which requires a battle controller
		/// instance to exist.
		/// </summary>
		private AnalyticsEnum.BattleType GetCurrentBattleType()
		{
			AnalyticsEnum.BattleType type;
			if (IsWatchingReplay()) {
				var isTournamentMode = Singleton<ReplayManager>.Instance.MatchReplayData.IsTournamentMode;
				type = isTournamentMode ? AnalyticsEnum.BattleType.Tournament : AnalyticsEnum.BattleType.Normal;
			} else {
				type = AnalyticsEnum.BattleType.FromGameplayBattleType(MonoSingleton<BattleController>.Instance.Type);
			}
			return type;
		}

		/// <summary>
		/// Reads the win state of the battle result held by the battle data manager and converts it
		/// to the analytics result value.
		/// </summary>
		private AnalyticsEnum.BattleResult GetCurrentBattleResult()
		{
			var winState = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.GetBattleResult().WinState;
			return AnalyticsEnum.BattleResult.FromWinState(winState);
		}

		#endregion

		#region Match making

		/// <summary>
		/// Unscaled time is used so that time-scale changes do not alter the measured matchmaking
		/// duration.
		/// </summary>
		private float matchmakingStartTime;
		private float matchmakingEndTime;

		public void LogMatchmakingStart(AnalyticsEnum.BattleType battleType)
		{
			SafeInvoke.Invoke(() => {
				Singleton<AnalyticsManager>.Instance.LogEvent("matchmakingStart", new Dictionary<string, object> {
				{ "battleType", battleType.Value },
					{ "pvpRating", Player.User.PVPRating },
					{ "totalPVPBattle", GetTotalPVPBattleCount() }
				});

				// Setting the end equal to the start makes the duration zero until
				// OnMatchmakingSuccess overwrites the end. For example, a start at 12.0 and a
				// success at 15.5 give 3.5 in battleStart.
				matchmakingStartTime = Time.unscaledTime;
				matchmakingEndTime = matchmakingStartTime;
			});
		}

		public void OnMatchmakingSuccess()
		{
			// Only moves the end timestamp. LogBattleStart reports its difference from the last
			// recorded start.
			matchmakingEndTime = Time.unscaledTime;
		}

		public void LogMatchmakingCancel(AnalyticsEnum.BattleType battleType)
		{
			SafeInvoke.Invoke(() => {
				Singleton<AnalyticsManager>.Instance.LogEvent("matchmakingCancel", new Dictionary<string, object> {
				{ "battleType", battleType.Value },
					{ "pvpRating", Player.User.PVPRating }
				});
			});
		}

		#endregion

		#region Watch Replay

		public void LogWatchReplay()
		{
			SafeInvoke.Invoke(() => {
				// The assertion only reports the mismatch; the event is still built and sent
				// afterwards.
				Debug.Assert(IsWatchingReplay(), "LogWatchReplay when not watching a replay");

				// The room ID comes from the first replay entry, so the replay list must hold at
				// least one entry.
				var parameters = new Dictionary<string, object>
				{
					{ "battleType", GetCurrentBattleType().Value },
					{ "roomID", Singleton<ReplayManager>.Instance.MatchReplayData.Replay[0].RoomId },
				};

				Singleton<AnalyticsManager>.Instance.LogEvent("watchReplay", parameters);
			});
		}

		#endregion

		#region Battle

		public void LogBattleStart()
		{
			SafeInvoke.Invoke(() => {
				Debug.Assert(IsPlayingBattle(), "LogBattleStart when not playing a battle");

				// This difference is checked here, and the same expression is sent as
				// matchmakingTime below.
				var matchmakingTime = matchmakingEndTime - matchmakingStartTime;
				Debug.Assert(matchmakingTime >= 0, "Invalid matchmaking time");

				var battleType = MonoSingleton<BattleController>.Instance.Type;
				// A singleplayer battle is treated as an AI opponent. In that case only the local
				// player's start parameters are added.
				var isAIEnemy = battleType == BattleType.Singleplayer;
				var sceneName = MonoSingleton<MainGameplayManager>.Instance.PVPScene.ToString();
				var parameters = new Dictionary<string, object> {
					{ "battleType", GetCurrentBattleType().Value },
					{ "aiEnemy", isAIEnemy },
					{ "matchmakingTime", matchmakingEndTime - matchmakingStartTime },
					{ "sceneName", sceneName },
					{ "graphicQuality", MonoSingleton<HopeAnalytics>.Instance.GetGraphicQuality() },
					{ "networkType", AnalyticsEnum.NetworkType.GetNetworkType().Value },
					{ "roomID", MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RoomID },
					{ "totalPVPBattle", GetTotalPVPBattleCount() },
				};

				var localBattleData = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.LocalBattleData;
				AnalyticsBattlePlayerHelper.AddBattleStartPlayerParams(parameters, localBattleData);

				if (!isAIEnemy) {
					var remoteBattleData = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RemoteBattleData;
					AnalyticsBattlePlayerHelper.AddBattleStartPlayerParams(parameters, remoteBattleData);
				}

				Singleton<AnalyticsManager>.Instance.LogEvent("battleStart", parameters);
			});
		}

		/// <summary>
		/// Passes each of the local player's recent cards to the overload below, which filters out
		/// cards already logged or not yet ready. When shouldWaitEnemyCard is false, as at round
		/// end, every card should pass. The running count is then asserted to equal the cards used
		/// this round.
		/// </summary>
		public void LogCardUse(bool shouldWaitEnemyCard)
		{
			SafeInvoke.Invoke(() => {
				if (!IsPlayingBattle()) {
					return;
				}

				var myController = MonoSingleton<MainGameplayManager>.Instance.MyController;
				var myRecentCards = myController.RoundStatistic.RecentCards;
				for (int i = 0; i < myRecentCards.Count; i++) {
					LogCardUse(myRecentCards[i], shouldWaitEnemyCard);
				}

				if (!shouldWaitEnemyCard) {
					Debug.AssertFormat(totalRoundCardsLogged == myRecentCards.TotalCardsUsed,
						"Number of logged card mismatch, logged: {0}/{1}", totalRoundCardsLogged, myRecentCards.TotalCardsUsed);
				}
			});
		}

		/// <summary>
		/// Cards ending at or before the last logged end time are skipped, so repeated calls over
		/// the same recent list send no duplicates. This depends on cards being visited in rising
		/// end-time order.
		/// </summary>
		public void LogCardUse(CardUsageHistory card, bool shouldWaitEnemyCard)
		{
			SafeInvoke.Invoke(() => {
				if (!IsPlayingBattle() || card.EndTime <= latestLoggedCardEndTime) {
					return;
				}

				var enemyRecentCards = MonoSingleton<MainGameplayManager>.Instance.EnemyController.RoundStatistic.RecentCards;
				var enemyOverlappedCard = enemyRecentCards.GetMostOverlappedCard(card);
				// hasBeenLogged is true when an overlapping enemy card exists, when waiting is not
				// requested, or when the enemy already used a card after this one ended. Otherwise
				// the card is left for a later call, when an overlap may exist.
				var hasBeenLogged = enemyOverlappedCard != null || !shouldWaitEnemyCard || enemyRecentCards.DidUseCardAfter(card.EndTime);
				if (hasBeenLogged) {
					var parameters = new Dictionary<string, object> {
						{ "pvpRank", Player.User.GetPVPRank().Rank },
						{ "roomID", MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RoomID },
						{ "averageFPS", card.AverageFPS },
						{ "cardID", card.Card.GameDataID },
						{ "cardSuccess", card.IsSuccess },
						{ "cardBlocked", card.IsBlocked },
						{ "cardDodged", card.IsDodged },
						{ "cardType", card.Card.GameData.CardType.Value.ToUpper() },
						{ "cardLevel", card.Card.Level },
						{ "finalDamage", card.FinalDamage.AsInt() },
						{ "isSpecialAttack", card.IsSpecialAttack },
						{ "minFPS", card.MinFPS },
						{ "stamina", card.StaminaBeforeConsumption.AsFloat() },
						{ "staminaConsumed", card.ConsumedStamina },
					};

					// The defense category is added only for defense cards. The enemy's category
					// below follows the same rule.
					if (card.Card.GameData.CardType == CardType.Defense) {
						parameters.Add("cardDefCategory", card.Card.ActionsConfig.DefenseCategory.Value.ToUpperInvariant());
					}

					// Enemy card fields are present only when an overlapping enemy card was found.
					if (enemyOverlappedCard != null) {
						parameters.Add("enemyCardID", enemyOverlappedCard.Card.GameDataID);
						parameters.Add("enemyCardLevel", enemyOverlappedCard.Card.Level);
						parameters.Add("enemyCardSuccess", enemyOverlappedCard.IsSuccess);
						if (enemyOverlappedCard.Card.GameData.CardType == CardType.Defense) {
							parameters.Add("enemyCardDefCategory", enemyOverlappedCard.Card.ActionsConfig.DefenseCategory.Value.ToUpperInvariant());
						}
					}

					if (!string.IsNullOrEmpty(card.PreviousCardID)) {
						parameters.Add("prevCardID", card.PreviousCardID);
					}

					Singleton<AnalyticsManager>.Instance.LogEvent("cardUse", parameters);

					// These are updated only after a successful send, so a skipped card can still
					// be logged by a later call.
					latestLoggedCardEndTime = card.EndTime;
					totalRoundCardsLogged++;
				}
			});
		}

		/// <summary>
		/// OnRoundEnded resets only the round count; this end time is not reset anywhere in this
		/// class.
		/// </summary>
		private float latestLoggedCardEndTime;
		private int totalRoundCardsLogged;

		public void OnRoundEnded()
		{
			SafeInvoke.Invoke(() => {
				if (!IsPlayingBattle()) {
					return;
				}

				// Flushes every remaining card without waiting for enemy cards. This lets the
				// count assertion hold before the count is reset below.
				LogCardUse(false);

                var roundIndex = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.GetRoundCount();
				// When the round count is 1, new trackers replace any left over; later rounds keep
				// using them. They therefore exist only if this ran while the count was 1.
				if (roundIndex == 1) {
					playerData = new AnalyticsPlayerBattleData(MonoSingleton<MainGameplayManager>.Instance.MyController);
					enemyData = new AnalyticsPlayerBattleData(MonoSingleton<MainGameplayManager>.Instance.EnemyController);
				}

				playerData.OnRoundEnded();
				enemyData.OnRoundEnded();

				totalRoundCardsLogged = 0;
			});
		}

		private AnalyticsPlayerBattleData playerData;
		private AnalyticsPlayerBattleData enemyData;

		/// <summary>
		/// The caller supplies the rating before the battle, which is compared with the current
		/// profile rating. For example, 1200 before and 1215 now gives pvpRatingIsIncreased true.
		/// </summary>
		public void LogBattleEnd(long pvpRatingBeforeBattle)
		{
			SafeInvoke.Invoke(() => {
				if (!IsPlayingBattle()) {
					return;
				}

				var battleType = MonoSingleton<BattleController>.Instance.Type;
				var isAIEnemy = battleType == BattleType.Singleplayer;
				var boss = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.WinnerEmote;
				var battleResult = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.GetBattleResult();
				var parameters = new Dictionary<string, object> {
					{ "battleType", GetCurrentBattleType().Value },
					{ "aiEnemy", isAIEnemy },
					{ "battleResult", GetCurrentBattleResult().Value },
					{ "playerLevel", CurrentPlayer.Profile.Level },
					{ "softCurrencyChange", battleResult.Rewards.SoftCurrency },
					{ "pvpRatingIsIncreased", CurrentPlayer.Player.Profile.PVPRating > pvpRatingBeforeBattle },
					{ "pvpRatingBeforeBattle", pvpRatingBeforeBattle },
					{ "pvpRatingChange", battleResult.Rewards.PVPRating },
					{ "pvpRating", CurrentPlayer.Player.Profile.PVPRating },
					{ "pvpRank", Player.User.GetPVPRank().Rank },
					{ "minFPS", MonoSingleton<MainGameplayManager>.Instance.FPSCollector.Min },
					{ "maxFPS", MonoSingleton<MainGameplayManager>.Instance.FPSCollector.Max },
					{ "averageFPS", MonoSingleton<MainGameplayManager>.Instance.FPSCollector.Average },
					{ "roomID", MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RoomID },
					{ "totalPVPBattle", GetTotalPVPBattleCount() },
				};

				// Photon round-trip statistics and the region are added only when connected and
				// not in offline mode. Otherwise those keys are omitted.
				if (PhotonNetwork.connected && !PhotonNetwork.offlineMode) {
					parameters.Add("minPhotonRT", MonoSingleton<MainGameplayManager>.Instance.PhotonRTCollector.Min);
					parameters.Add("maxPhotonRT", MonoSingleton<MainGameplayManager>.Instance.PhotonRTCollector.Max);
					parameters.Add("averagePhotonRT", MonoSingleton<MainGameplayManager>.Instance.PhotonRTCollector.Average);
					parameters.Add("photonRegion", PhotonNetwork.networkingPeer.CloudRegion.ToString());
				}

				if (boss != null) {
					parameters.Add("emoteID", boss.ID);
				}

				PlayerController myPlayerController = MonoSingleton<MainGameplayManager>.Instance.MyController;
				// The opponent's controller is reached through the local controller's Other
				// reference rather than through the gameplay manager.
				PlayerController enemyPlaterController = myPlayerController.Other;

				AnalyticsBattlePlayerHelper.AddBattleEndPlayerParams(parameters, myPlayerController, playerData);
				AnalyticsBattlePlayerHelper.AddBattleEndPlayerParams(parameters, enemyPlaterController, enemyData);
				// Adds one roundResult and isRoundOvertime pair for each round the battle data
				// manager counts.
				var roundCounts = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.GetRoundCount();
				for (var i = 0; i < roundCounts; ++i) {
					AddRoundResult(parameters, i);
				}

				// Cleared so that the next battle's first round end creates fresh trackers.
				playerData = null;
				enemyData = null;

				Singleton<AnalyticsManager>.Instance.LogEvent("battleEnd", parameters);
			});
		}

		/// <summary>
		/// Keys are numbered from 1. Round index 0 adds roundResult1 and isRoundOvertime1.
		/// </summary>
		private void AddRoundResult(Dictionary<string, object> parameters, int roundIndex)
		{
			var roundResult = MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.RoundResults[roundIndex];

            int roundIndexInCurrentBattle = roundIndex + 1;
			parameters.Add(string.Format("roundResult{0}", roundIndexInCurrentBattle),
				AnalyticsEnum.BattleResult.FromRoundResult(roundResult).Value);

			// A round counts as overtime when its time reaches or exceeds the configured round
			// duration. For example, a duration of 90 and a round time of 90 give true.
			var isOvertime = roundResult.RoundTime >= Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.RoundDurationFP;
			parameters.Add(string.Format("isRoundOvertime{0}", roundIndexInCurrentBattle), isOvertime);
		}

		#endregion
	}
}
