/*
 * Positive effect that makes a player unstoppable for a time; unless configured otherwise, it ends
 * only when its duration runs out.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
    public class UnstoppableAttackDuration : StatusEffect
    {
        public UnstoppableAttackDuration()
        {
        }

        public override bool IsNegative => false;
        public override StatusEffectType StatusEffectType => StatusEffectType.Unstoppable;

        protected override StatusEffectExpirationTrigger DefaultExpirationTriggers =>
            StatusEffectExpirationTrigger.Duration;

        public override void Init(PlayerController player, PlayerBattleCard card,
            ConfiguredCardEffect configuredEffect)
        {
            base.Init(player, card, configuredEffect);

            // Reads the support parameters whatever the card type. The efficiency multiplier
            // stretches the time; for example, 2000 ms at 1.5 gives 3 seconds.
            SetMaxAge(card.SupportParams.UnstoppableStartupDuration * GetEfficiencyMultiplier());
        }
    }
}
