/*
 * Defines the tournament special mode identifiers as string-backed enum values, each static
 * instance pairing a code name with a lowercase string key.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.MainGameplay.Tournament
{
    public class SpecialModeType : TAStringEnum<SpecialModeType>
    {
        /// <summary>
        /// Protected, so the only values are the static fields below plus any a subclass adds.
        /// </summary>
        protected SpecialModeType( string value) : base(value)
        {
        }
        public static readonly SpecialModeType StaminaRegenMultiplier
            = new SpecialModeType("stamina_regen_multiplier");

        /// <summary>
        /// The code name and the key differ here (the key says attack_type), so lookups must use
        /// the string, not the field name.
        /// </summary>
        public static readonly SpecialModeType AttackDamageMultiplier
            = new SpecialModeType("attack_type_damage_multiplier");

        public static readonly SpecialModeType ReduceHPAtInterval
            = new SpecialModeType("reduce_hp_at_interval");
        
        public static readonly SpecialModeType SupportCardEfficiencyMultiplier
            = new SpecialModeType("support_card_efficiency_multiplier");

        public static readonly SpecialModeType ExtraStaminaCost
            = new SpecialModeType("extra_stamina_cost");

        public static readonly SpecialModeType ReduceStaminaCost
            = new SpecialModeType("reduce_stamina_cost");

        public static readonly SpecialModeType UnusableCardType
            = new SpecialModeType("unusable_card_type");
        
        public static readonly SpecialModeType ExtraStaminaCostAllCard
            = new SpecialModeType("extra_stamina_cost_all_card");
        /// <summary>
        /// The key is extra_stamina_cost_attack_card, unlike the field name.
        /// ReduceCardStaminaAttackCard below keeps the card_stamina wording in its key.
        /// </summary>
        public static readonly SpecialModeType ExtraCardStaminaAttackCard
            = new SpecialModeType("extra_stamina_cost_attack_card");
        public static readonly SpecialModeType ReduceCardStaminaAttackCard
            = new SpecialModeType("reduce_card_stamina_attack_card");
    }
}
