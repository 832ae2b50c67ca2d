/*
 * Perk conditions derive from this class: each one reports when it is evaluated through
 * TriggerType and answers IsConditionValid for a perk. The helpers read the perk's condition
 * value, a string from its game data, and parse it either as a fixed-point number or as a
 * StatusEffectType, so one data column serves both numeric and status-effect conditions.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public abstract class PerkConditionLogicBase : PerkValidationLogicBase
    {
        public enum TriggerType
        {
            Start,
            Update,
            StatusEffect,
            CardUseStart,
            CardUseEndedNonInterrupted,
            OnHit
        }

        public abstract TriggerType Trigger { get; }

        public abstract  bool IsConditionValid(PlayerPerk perk);

        protected string GetConditionValue(PlayerPerk perk)
        {
            return perk.GameData.PerkConditionValue;
        }

        protected FP GetConditionValueFP(PlayerPerk perk)
        {
            return GetConditionValue(perk).ToFP();
        }

        protected StatusEffectType GetConditionStatusEffectType(PlayerPerk perk)
        {
            string value = GetConditionValue(perk);
            return TAStringEnum<StatusEffectType>.FromString(value);
        }
    }
}
