/*
 * Keeps tournament scores for the two players of a battle. It creates one scoring handler for each
 * rule and each player, then adds up the scores those handlers report. Activate stores the rules
 * once per battle. The first OnNewRound after that builds the score table and the handlers.
 * CleanUp releases the handlers and resets everything for the next battle. Scores arrive through
 * each handler's ScoreRewarded event, and only the local player's gains feed PlayerTotalScore and
 * raise PlayerScoreChanged.
 */
namespace TaltaTix.Hope.MainGameplay.Tournament {
	using System;
	using System.Collections.Generic;
	using Clans.Tournament;
	using Controller;
	using Manager;
	using ScoringHandlers;
	using Utilities;
	using TaltaTix.Utilities;

	public class TournamentScoringController {
		private bool isActive;
		private bool isInitialized;
		private IEnumerable<TournamentRuleLiveops> rules;
		private List<BaseScoringHandler> scoringHandlers;
		private Dictionary<PlayerController, int> playerScores;

		public TournamentScoringController() {
		}

		public event Action<int> PlayerScoreChanged;

		public int PlayerTotalScore { get; private set; }

		/// <summary>
		/// Only stores the rules. Handlers are built on the first OnNewRound, where LateInitialize
		/// reads both controllers from MainGameplayManager.
		/// </summary>
		public void Activate(IEnumerable<TournamentRuleLiveops> rules) {
			UnityEngine.Debug.Assert(!this.isActive,
					"This should not be called more than once in a single battle no matter how many rounds");

			this.rules = rules;
			this.isActive = true;
		}

		public void OnNewRound() {
			// The isInitialized flag lets later rounds of the same battle keep the existing
			// handlers and scores instead of rebuilding them.
			if (this.isActive && !this.isInitialized) {
				this.LateInitialize();
				this.isInitialized = true;
			}
		}

		public void CleanUp() {
			if (this.scoringHandlers != null) {
				foreach (BaseScoringHandler scoringHandler in this.scoringHandlers) {
					scoringHandler.CleanUp();
				}
				this.scoringHandlers = null;
			}

			this.rules = null;

			this.PlayerTotalScore = 0;

			this.isActive = false;
			this.isInitialized = false;

			this.playerScores = null;
		}

		/// <summary>
		/// Returns 0 for a player with no entry, or before the first round has built the table.
		/// </summary>
		public int GetPlayerScore(PlayerController player) {
			int retScore = 0;
			if (this.playerScores != null) {
				this.playerScores.TryGetValue(player, out retScore);
			}
			return retScore;
		}

		private void LateInitialize() {
			this.PlayerTotalScore = 0;

			this.playerScores = new Dictionary<PlayerController, int>();
			// Both controllers start with a zero entry so the += in OnScoreRewarded finds an
			// existing key. A player missing from the dictionary would throw KeyNotFoundException
			// there.
			this.playerScores[MonoSingleton<MainGameplayManager>.Instance.MyController] = 0;
			this.playerScores[MonoSingleton<MainGameplayManager>.Instance.EnemyController] = 0;

			this.ApplyScoringRules(this.rules);
		}

		private void ApplyScoringRules(IEnumerable<TournamentRuleLiveops> rules) {
			if (rules == null) {
				return;
			}

			// With null rules, scoringHandlers stays null, and CleanUp checks for that.
			this.scoringHandlers = new List<BaseScoringHandler>();
			foreach (var liveopRule in rules) {
				this.ApplyScoringRule(liveopRule);
			}
		}

		private void ApplyScoringRule(TournamentRuleLiveops rule) {
			this.ApplyScoringRule(rule, MonoSingleton<MainGameplayManager>.Instance.MyController);
			this.ApplyScoringRule(rule, MonoSingleton<MainGameplayManager>.Instance.EnemyController);
		}

		/// <summary>
		/// Each rule gets a separate handler per player, so two rules produce four handlers, all
		/// reporting to OnScoreRewarded.
		/// </summary>
		private void ApplyScoringRule(TournamentRuleLiveops rule, PlayerController player) {
			BaseScoringHandler handler = rule.GetGameData().RuleType.CreateScoringHandler(rule, player);
			handler.ScoreRewarded += this.OnScoreRewarded;
			this.scoringHandlers.Add(handler);
		}

		private void OnScoreRewarded(PlayerController player, int rewardingScore) {
			UnityEngine.Debug.Assert(this.isActive && this.isInitialized,
					"Calling to OnScoreRewarded while not active and initialized should not happen!");
			UnityEngine.Debug.Assert(this.playerScores != null, "Missing playerScores, possibly cleaned up");

			this.playerScores[player] += rewardingScore;

			// The enemy's score lives only in playerScores and is read through GetPlayerScore. For
			// example, a reward of 5 to the local player at a total of 10 raises
			// PlayerScoreChanged with 15.
			if (player.IsMyController()) {
				this.PlayerTotalScore += rewardingScore;
				this.PlayerScoreChanged?.Invoke(this.PlayerTotalScore);
			}
		}
	}
}
