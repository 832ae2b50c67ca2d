/*
 * Stun effects applied to a player. The duration comes from the attack or defense card's enemy
 * stun setting, and by default the stun ends by time or on the player's attack. The special-attack
 * variant is active only when the opponent's current hit is a special attack.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
    public class Stun : StatusEffect
    {
        public Stun()
        {
        }

        public override bool IsNegative => true;
        public override StatusEffectType StatusEffectType => StatusEffectType.Stun;

        protected override StatusEffectExpirationTrigger DefaultExpirationTriggers =>
            StatusEffectExpirationTrigger.Duration | StatusEffectExpirationTrigger.Attack;

        public override void Init(PlayerController player, PlayerBattleCard card,
            ConfiguredCardEffect configuredEffect)
        {
            base.Init(player, card, configuredEffect);

            // Other card types leave MaxAge at 0, so with the Duration trigger the stun expires on
            // its first check.
            if (card.GameData.CardType == CardType.Attack)
            {
                SetMaxAge(card.AttackParams.EnemyStunDuration);
            }
            else if (card.GameData.CardType == CardType.Defense)
            {
                SetMaxAge(card.DefenseParams.EnemyStunDuration);
            }
        }
    }

    public class StunSpecialAttack : Stun
    {
        public StunSpecialAttack()
        {
        }

        /// <summary>
        /// Called from the base Init, so the check uses the opponent's hit info at the moment the
        /// effect is created.
        /// </summary>
        public override bool ShouldApply()
        {
            PlayerController other = Player.Other;
            return other.BattleController.AttackHitInfo.IsSpecialAttack;
        }
    }
}
