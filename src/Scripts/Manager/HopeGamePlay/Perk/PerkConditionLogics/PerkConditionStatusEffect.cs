/*
 * Evaluated when a status effect occurs: holds when the effect belongs to the perk's condition
 * target and its type equals the one parsed from the condition value. The perk-only overload
 * throws, so callers must pass the effect.
 */
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionStatusEffect : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.StatusEffect;

        public override bool IsConditionValid(PlayerPerk perk)
        {
            throw new System.NotSupportedException("This condition logic don't support this validation type");
        }
        public bool IsConditionValid(PlayerPerk perk, StatusEffect effect)
        {
            return perk.ConditionTarget == effect.Player && IsStatusEffectMatched(perk, effect);
        }

        private bool IsStatusEffectMatched(PlayerPerk perk, StatusEffect statusEffect)
        {
            StatusEffectType targetEffectType = GetConditionStatusEffectType(perk);
            return statusEffect.StatusEffectType == targetEffectType;
        }
    }
}
