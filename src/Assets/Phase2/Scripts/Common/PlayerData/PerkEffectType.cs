/*
 * Defines the fixed set of perk effects as string-keyed enumeration entries. Each entry ties its
 * string value to a handler object from PerkEffects that applies it, the battle target it acts on,
 * and optional PerkValidationParams that narrow which cards it concerns. The string goes to the
 * TAStringEnum base, and the other three are kept as readonly fields that resolving code can read.
 * Every entry declared here targets BattleTargetType.Self, and only the two card-level entries
 * carry parameters.
 */
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Perk;
using TaltaTix.Utilities;


namespace TaltaTix.Hope.UserAuthentication
{
    public class PerkEffectType : TAStringEnum<PerkEffectType>
    {
        /// <summary>
        /// The handler instance is shared by every holder of this entry. The block and dodge
        /// card-level entries point to the same handler and differ only in Parameters.
        /// </summary>
        public readonly PerkEffectBase EffectHandler;
        public readonly BattleTargetType Target;
        /// <summary>
        /// Null unless given, because the constructor defaults it, so code reading it must expect
        /// null for most entries here.
        /// </summary>
        public readonly PerkValidationParams Parameters;


        public PerkEffectType(string value, PerkEffectBase effectHandler, BattleTargetType target, PerkValidationParams parameters = null) : base(value)
        {
            EffectHandler = effectHandler;
            Target = target;
            Parameters = parameters;
        }

        #region Items Types
        
        /// <summary>
        /// This entry carries the string value, not the field name: here it is
        /// increase_get_in_range_speed, while the handler is IncreaseForwardMovementSpeed.
        /// </summary>
        public static readonly PerkEffectType IncreaseMovementSpeed = new PerkEffectType("increase_get_in_range_speed", PerkEffects.IncreaseForwardMovementSpeed, BattleTargetType.Self);
        /// <summary>
        /// Block and dodge both route to IncreaseCardLevelByType, and the Parameters set CardType
        /// to Defense plus a DefenseCategory that IsCardMatched checks. Each params object is
        /// created once with this static entry and has public fields, so a change to it affects
        /// every user of the entry.
        /// </summary>
        public static readonly PerkEffectType IncreaseBlockCardLevel = new PerkEffectType("increase_block_card_level", PerkEffects.IncreaseCardLevelByType, BattleTargetType.Self, new PerkValidationParams() { CardType = CardType.Defense, DefenseCategory = CardDefenseCategory.Block });
        public static readonly PerkEffectType IncreaseDodgeCardLevel = new PerkEffectType("increase_dodge_card_level", PerkEffects.IncreaseCardLevelByType, BattleTargetType.Self, new PerkValidationParams() { CardType = CardType.Defense, DefenseCategory = CardDefenseCategory.Dodge });
        public static readonly PerkEffectType IncreaseAttack = new PerkEffectType("increase_attack", PerkEffects.IncreaseAttack, BattleTargetType.Self);
        public static readonly PerkEffectType IncreaseDefense = new PerkEffectType("increase_defense", PerkEffects.IncreaseDefense, BattleTargetType.Self);
        public static readonly PerkEffectType IncreaseMaxHP = new PerkEffectType("increase_max_hp", PerkEffects.IncreaseMaxHP, BattleTargetType.Self);
        public static readonly PerkEffectType IncreaseDamage = new PerkEffectType("increase_damage", PerkEffects.IncreaseDamage, BattleTargetType.Self);
        public static readonly PerkEffectType DamageReduction = new PerkEffectType("damage_reduction", PerkEffects.DamageReduction, BattleTargetType.Self);
        public static readonly PerkEffectType ReduceCurseDuration = new PerkEffectType("reduce_curse_time", PerkEffects.ReduceCurseTime, BattleTargetType.Self);
        public static readonly PerkEffectType ExtendCurseTimeOnHit = new PerkEffectType("extend_curse_time", PerkEffects.ExtendCurseTimeOnHit, BattleTargetType.Self);
        public static readonly PerkEffectType IncreaseCurseDamage = new PerkEffectType("curse_damage_increase", PerkEffects.IncreaseCurseDamage, BattleTargetType.Self);
        public static readonly PerkEffectType ReflectDamage = new PerkEffectType("reflect_damage", PerkEffects.ReflectDamageOnGetHit, BattleTargetType.Self);
        public static readonly PerkEffectType StealHPOnHit = new PerkEffectType("steal_hp_on_hit", PerkEffects.StealHPOnHit, BattleTargetType.Self);
        public static readonly PerkEffectType CurseOnHit = new PerkEffectType("curse_effect_on_hit", PerkEffects.CurseOnHit, BattleTargetType.Self);
        public static readonly PerkEffectType ReflectCurse = new PerkEffectType("reflect_enemy_curse", PerkEffects.ReflectCurse, BattleTargetType.Self);
        public static readonly PerkEffectType ExtraStamina = new PerkEffectType("extra_stamina", PerkEffects.ExtraStamina, BattleTargetType.Self);
        public static readonly PerkEffectType IncreaseBlockBreakChance = new PerkEffectType("block_break_chance", PerkEffects.IncreaseBlockBreakChance, BattleTargetType.Self);
        public static readonly PerkEffectType IncreaseHealEffectiveness = new PerkEffectType("increase_healing_power", PerkEffects.IncreaseHealEffectiveness, BattleTargetType.Self);
        public static readonly PerkEffectType StaminaCostReduce = new PerkEffectType("stamina_cost_reduce", PerkEffects.StaminaCostReduce, BattleTargetType.Self);
        public static readonly PerkEffectType MultiHitStaminaCostReduce = new PerkEffectType("multi_hit_stamina_cost_reduce", PerkEffects.MultiHitStaminaCostReduce, BattleTargetType.Self);
        #endregion
    }
}
