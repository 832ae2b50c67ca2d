/*
 * Selects the sound config for a player being hit by checking the hit in a fixed priority order,
 * and hands most hits to nested armor or weapon conditions. Kills by overtime or status effect
 * give no config, and a blocked attack gives the block config. Kick and shield attack types come
 * next, then the animation's hit strength chooses an armor condition or the block-break weapon
 * condition. Anything not caught, including a null controller, falls back to the strength-keyed
 * configs.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/Sound/GetHitSoundCondition")]
    public class GetHitSoundCondition : BaseSoundCondition
    {
        [SerializeField]
        private GetHitSoundConditionConfig[] soundConfigs = null;
        [SerializeField]
        private DefaultSoundConditionConfig blockSuccess = null;
        [SerializeField]
        private DefaultSoundConditionConfig shieldAttack = null;
        [SerializeField]
        private ArmorSoundCondition lightHitArmorCondition = null;
        [SerializeField]
        private ArmorSoundCondition mediumHitArmorCondition = null;
        [SerializeField]
        private ArmorSoundCondition heavyHitArmorCondition = null;
        [SerializeField]
        private ArmorSoundCondition kickArmorCondition = null;
        [SerializeField]
        private WeaponSoundCondition blockBreakSoundCondition = null;

        public override BaseSoundConditionConfig GetMatchedConfig(PlayerController playerController)
        {
            if (playerController != null)
            {
                // Returning null makes BattleSoundManager log an assertion and play nothing for
                // these kill sources.
                if (playerController.BattleController.KillingSource == BattleTransactionSource.Overtime
                 || playerController.BattleController.KillingSource == BattleTransactionSource.StatusEffect)
                {
                    return null;
                }
                else if (playerController.Other.BattleController.AttackHitInfo.BlockResult == BattleHitInfo.BlockResultType.Blocked)
                {
                    return blockSuccess;
                }

                // Attack type is checked before hit strength, so a kick uses the kick armor
                // condition whatever its strength.
                var hitAttackType = playerController.Other.BattleController.AttackHitInfo.HitAttackType;
                if (hitAttackType == HitAttackType.Kick)
                {
                    return kickArmorCondition.GetMatchedConfig(playerController);
                }
                else if (hitAttackType == HitAttackType.Shield)
                {
                    return shieldAttack;
                }

                // Heavy, knockdown, knockback and knockdown-dead hits share the heavy armor
                // condition; other strength values leave the switch and reach the fallback below.
                var strength = playerController.LayeredAnimationController.CurrentAnimation.Parameters.Strength;
                switch (strength)
                {
                    case HitStrength.Light:
                        return lightHitArmorCondition.GetMatchedConfig(playerController);
                    case HitStrength.Medium:
                        return mediumHitArmorCondition.GetMatchedConfig(playerController);
                    case HitStrength.Heavy:
                    case HitStrength.Knockdown:
                    case HitStrength.Knockback:
                    case HitStrength.KnockdownDead:
                        return heavyHitArmorCondition.GetMatchedConfig(playerController);
                    case HitStrength.BlockBreak:
                        return blockBreakSoundCondition.GetMatchedConfig(playerController);
                }
            }

            return GetMatchedConfig(playerController, soundConfigs);
        }
    }

    [System.Serializable]
    public class GetHitSoundConditionConfig : BaseSoundConditionConfig
    {
        [SerializeField]
        private HitStrength strength;

        public HitStrength Strength
        {
            get
            {
                return strength;
            }
        }

        /// <summary>
        /// Compares against the strength of the hit player's current animation, so the controller
        /// must not be null.
        /// </summary>
        public override bool IsMatched(PlayerController playerController)
        {
            return playerController.LayeredAnimationController.CurrentAnimation.Parameters.Strength == strength;
        }
    }
}
