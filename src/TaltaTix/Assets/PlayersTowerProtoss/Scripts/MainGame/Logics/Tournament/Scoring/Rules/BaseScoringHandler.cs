/*
 * Common base for tournament scoring rules. Init binds a handler to one player and rule and lets
 * the subclass subscribe to game events. RewardScore reports points through ScoreRewarded. CleanUp
 * lets the subclass unsubscribe before the listeners and references are dropped.
 */
using System;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.MainGameplay.Controller;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Tournament.ScoringHandlers
{
    public abstract class BaseScoringHandler
    {
        public event Action<PlayerController, int> ScoreRewarded;
        protected PlayerController Player;
        protected TournamentRuleLiveops Rule;

        private bool initialized;

        protected abstract void OnInitialized();

        protected BaseScoringHandler()
        {
        }

        public void Init(PlayerController player, TournamentRuleLiveops rule)
        {
            // Unity's assert only logs; it does not stop a second Init from running.
            Debug.Assert(!initialized, "Re-initialization of scoring handler not allowed");
            Player = player;
            Rule = rule;
            initialized = true;
            // Called after Player and Rule are set, so subclasses can use them.
            OnInitialized();
        }

        public void CleanUp()
        {
            // Runs first, while Player and Rule are still set, so unsubscribing can reach
            // Player.Other. initialized stays true, so a later Init still trips the assert.
            OnCleaningUp();
            ScoreRewarded = null;
            Player = null;
            Rule = null;
        }

        protected virtual void OnCleaningUp()
        {
        }

        protected void RewardScore()
        {
            // Uses the rule's ScoreGiven; nothing happens if no one listens.
            RewardScore(Rule.ScoreGiven);
        }

        protected void RewardScore(int score)
        {
            ScoreRewarded?.Invoke(Player, score);
        }
    }
}
