/*
 * Maps tournament scoring rule keys to handler factories. Each static value pairs a string key
 * with a lambda that creates its handler. CreateScoringHandler builds a fresh handler and
 * initializes it for one player and rule, so every call yields a separate, already subscribed
 * instance that the caller must CleanUp.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Tournament.ScoringHandlers;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.MainGameplay.Tournament
{
    public class ScoringRuleType : TAStringEnum<ScoringRuleType>
    {
        /// <summary>
        /// Factory signature; each value's delegate returns a new, uninitialized handler.
        /// </summary>
        public delegate BaseScoringHandler ScoringHandlerCreationHandler();

        private ScoringHandlerCreationHandler createScoringHandler;

        protected ScoringRuleType(string value, ScoringHandlerCreationHandler createScoringHandler) : base(value)
        {
            this.createScoringHandler = createScoringHandler;
        }

        /// <summary>
        /// Init runs before the handler is returned, so it is already listening when the caller
        /// receives it. Events raised before the caller attaches to ScoreRewarded reward nobody.
        /// </summary>
        public BaseScoringHandler CreateScoringHandler(TournamentRuleLiveops rule, PlayerController player)
        {
            BaseScoringHandler handler = createScoringHandler.Invoke();
            handler.Init(player, rule);
            return handler;
        }

        public static readonly ScoringRuleType WinBattle =
            new ScoringRuleType("win_battle", () => new WinBattleHandler());

        public static readonly ScoringRuleType UseKnockdownAttack =
            new ScoringRuleType("use_knockdown_attack", () => new UseKnockdownHandler());

        /// <summary>
        /// The key is successful_support, not the field name.
        /// </summary>
        public static readonly ScoringRuleType UseSupportCard =
            new ScoringRuleType("successful_support", () => new SuccessfulSupportCardHandler());

        public static readonly ScoringRuleType SuccessfulParry =
            new ScoringRuleType("successful_parry", () => new SuccessfulParryHandler());

        public static readonly ScoringRuleType UseMultipleHitAttack =
            new ScoringRuleType("use_multiple_hit_attack", () => new UseMultipleHitAttackHandler());

        public static readonly ScoringRuleType WinFlawlessRound =
            new ScoringRuleType("win_flawless_round", () => new WinFlawlessRoundHandler());

        public static readonly ScoringRuleType AttackHit =
            new ScoringRuleType("attack_hit", () => new AttackHitHandler());

        public static readonly ScoringRuleType AttackHitWeaponType =
            new ScoringRuleType("attack_hit_weapon", () => new AttackHitWeaponTypeHandler());
    }
}
