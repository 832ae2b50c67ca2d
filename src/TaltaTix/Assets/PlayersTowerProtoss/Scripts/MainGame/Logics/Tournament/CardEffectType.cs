/*
 * Declares the status effect kinds as string-keyed enum values, plus a serializable wrapper that
 * converts to and from them implicitly. The private constructor limits StatusEffectType to the
 * twelve static values here. The conversions let fields hold the wrapper while the rest of the
 * code works with the enum type.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class StatusEffectType : TAStringEnum<StatusEffectType>
    {
        private StatusEffectType(string value) : base(value)
        {
        }

        public static readonly StatusEffectType IncreaseMaxHP = new StatusEffectType("increase_max_hp");
        public static readonly StatusEffectType IncreaseDefense = new StatusEffectType("increase_defense");
        public static readonly StatusEffectType IncreaseAttack = new StatusEffectType("increase_attack");
        public static readonly StatusEffectType Heal = new StatusEffectType("heal");
        public static readonly StatusEffectType StaminaRegen = new StatusEffectType("stamina_regen");
        public static readonly StatusEffectType Unstoppable = new StatusEffectType("unstoppable");
        public static readonly StatusEffectType DodgeIncrease = new StatusEffectType("dodge_increase");
        public static readonly StatusEffectType Curse = new StatusEffectType("curse");
        public static readonly StatusEffectType Stun = new StatusEffectType("stun");
        public static readonly StatusEffectType DecreaseMaxHP = new StatusEffectType("decrease_max_hp");
        public static readonly StatusEffectType DecreaseDefense = new StatusEffectType("decrease_defense");
        public static readonly StatusEffectType DecreaseAttack = new StatusEffectType("decrease_attack");
    }

    /// <summary>
    /// Marked serializable so the wrapper, unlike the plain enum class, can be stored by
    /// serializers.
    /// </summary>
    [System.Serializable]
    public class SerializableStatusEffectType : SerializableStringEnum<StatusEffectType>
    {
        public SerializableStatusEffectType(TAStringEnum stringEnum) : base(stringEnum)
        {
        }

        /// <summary>
        /// Null passes through in both directions instead of throwing.
        /// </summary>
        public static implicit operator StatusEffectType(SerializableStatusEffectType serializable)
        {
            return serializable != null ? serializable.ToEnum() : null;
        }

        public static implicit operator SerializableStatusEffectType(StatusEffectType nonSerialize)
        {
            return nonSerialize != null ? new SerializableStatusEffectType(nonSerialize) : null;
        }
    }
}
