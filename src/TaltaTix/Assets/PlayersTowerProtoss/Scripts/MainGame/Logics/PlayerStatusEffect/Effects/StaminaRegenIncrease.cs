/*
 * Status effect that scales a player's stamina regeneration by a multiplier taken from the support
 * or defense card that created it. By default it ends when the card's configured duration runs out
 * or when the player next attacks.
 */
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
    public class StaminaRegenIncrease : StatusEffect
    {
        /// <summary>
        /// Stays at its zero default when Init sees a card that is neither Support nor Defense.
        /// </summary>
        private FP multiplier;

        public StaminaRegenIncrease()
        {
        }

        /// <summary>
        /// Counts as negative when the configured increase is below zero; for example, an increase
        /// of -0.25 gives 0.75.
        /// </summary>
        public override bool IsNegative => GetStaminaMultiplier() < FP.One;
        public override StatusEffectType StatusEffectType => StatusEffectType.StaminaRegen;
        protected override StatusEffectExpirationTrigger DefaultExpirationTriggers =>
            StatusEffectExpirationTrigger.Duration | StatusEffectExpirationTrigger.Attack;

        public override void Init(Controller.PlayerController player, Model.PlayerBattleCard card,
            ConfiguredCardEffect configuredEffect)
        {
            base.Init(player, card, configuredEffect);
            if (card.GameData.CardType == CardType.Support)
            {
                // Only support cards are scaled by the tournament efficiency multiplier: an
                // increase of 0.5 with efficiency 1.2 gives 1 + 0.6 = 1.6.
                multiplier = FP.One + card.SupportParams.StaminaRegenerationRateIncrease * GetEfficiencyMultiplier();
                // The duration is in milliseconds; SetMaxAge converts it to seconds.
                SetMaxAge(card.SupportParams.StaminaRegenerationRateDuration);
            }
            else if (card.GameData.CardType == CardType.Defense)
            {
                multiplier = FP.One + card.DefenseParams.StaminaRegenerationRateIncrease;
                SetMaxAge(card.DefenseParams.StaminaRegenerationRateDuration);
            }
        }

        public FP GetStaminaMultiplier()
        {
            return multiplier;
        }
    }
}
