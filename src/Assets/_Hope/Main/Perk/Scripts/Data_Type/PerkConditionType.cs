/*
 * Ties each condition string to three things: the logic that decides when a perk activates, the
 * side it is checked against, and optional fixed validation settings. Several conditions reuse one
 * handler and differ only in Target or Parameters, so such a handler must read those fields rather
 * than assume a side. Conditions built without settings leave Parameters null, which their
 * handlers have to tolerate.
 */
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Perk;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// The string value is from gamedata perk_condition column
    /// </summary>
    public class PerkConditionType : TAStringEnum<PerkConditionType>
    {
        /// <summary>
        /// The same handler object is referenced by every condition that names that logic, such as
        /// OnHP for both HP conditions.
        /// </summary>
        public readonly PerkConditionLogicBase  ActivationHandler;
        public readonly BattleTargetType Target;
        /// <summary>
        /// Null unless the definition supplies settings; it is set once in the constructor.
        /// </summary>
        public readonly PerkValidationParams Parameters;

        public static readonly PerkConditionType OnStart = new PerkConditionType("on_start",
            PerkConditionLogics.TrueOnStart, BattleTargetType.None);

        /// <summary>
        /// LessThanOrEqual makes the check pass when the compared value is at or below the value it
        /// is checked against, not only strictly below.
        /// </summary>
        public static readonly PerkConditionType RoundTimeLess = new PerkConditionType("round_time_less",
            PerkConditionLogics.RemainingRoundTime, BattleTargetType.None, new PerkValidationParams()
            {ComparisonType = PerkValidationLogicBase.ComparisonType.LessThanOrEqual});

        /// <summary>
        /// Both weapon conditions share one handler and are told apart only by the Weapon setting
        /// in their parameters.
        /// </summary>
        public static readonly PerkConditionType WeaponSword = new PerkConditionType("weapon_sword",
            PerkConditionLogics.WeaponType, BattleTargetType.Self,
            new PerkValidationParams() {Weapon = WeaponType.LongSword});

        public static readonly PerkConditionType WeaponSwordShield = new PerkConditionType("weapon_swordShield",
            PerkConditionLogics.WeaponType, BattleTargetType.Self,
            new PerkValidationParams() {Weapon = WeaponType.SwordAndShield});
        
        public static readonly PerkConditionType Overtime = new PerkConditionType("overtime",
            PerkConditionLogics.Overtime, BattleTargetType.None);

        /// <summary>
        /// Enemy and player status use the same handler; Target alone decides whose status effects
        /// are examined.
        /// </summary>
        public static readonly PerkConditionType EnemyStatus = new PerkConditionType("enemy_status",
            PerkConditionLogics.StatusEffect, BattleTargetType.Enemy);

        public static readonly PerkConditionType PlayerStatus = new PerkConditionType("player_status",
            PerkConditionLogics.StatusEffect, BattleTargetType.Self);

        public static readonly PerkConditionType EnemyHealStart = new PerkConditionType("enemy_heal_start",
            PerkConditionLogics.HealCardUse, BattleTargetType.Enemy);

        public static readonly PerkConditionType AfterHealCard = new PerkConditionType("use_heal_success",
            PerkConditionLogics.HealCardSuccess, BattleTargetType.Self);

        public static readonly PerkConditionType AttackCardStaminaLess = new PerkConditionType("attack_card_stamina_less",
            PerkConditionLogics.CardUseByStamina, BattleTargetType.Self, new PerkValidationParams()
            {CardType = CardType.Attack, ComparisonType = PerkValidationLogicBase.ComparisonType.LessThanOrEqual});

        /// <summary>
        /// Restricted to attack cards through CardType; its string value is
        /// attack_within_duration_less.
        /// </summary>
        public static readonly PerkConditionType AttackWithinDuration2 = new PerkConditionType("attack_within_duration_less",
            PerkConditionLogics.CardUseWithinAttackDuration, BattleTargetType.Self, 
            new PerkValidationParams() {CardType = CardType.Attack});
        
        public static readonly PerkConditionType DodgeSuccess = new PerkConditionType("use_dodge_success",
            PerkConditionLogics.CardUseDefenseSuccess, BattleTargetType.Self, new PerkValidationParams()
            {DefenseCategory = CardDefenseCategory.Dodge});

        /// <summary>
        /// Gets an empty parameter object instead of null, so its handler receives settings even
        /// though none are filled in here.
        /// </summary>
        public static readonly PerkConditionType AttackWithGetHitType = new PerkConditionType("attack_get_hit_type",
            PerkConditionLogics.CardUseAttackGetHitType, BattleTargetType.Self, new PerkValidationParams());

        public static readonly PerkConditionType EnemyOnGround = new PerkConditionType("enemy_on_ground",
            PerkConditionLogics.OnGround, BattleTargetType.Enemy);

        /// <summary>
        /// The string range_more selects the NotInRange handler with no target side.
        /// </summary>
        public static readonly PerkConditionType NotInRange = new PerkConditionType("range_more",
            PerkConditionLogics.NotInRange, BattleTargetType.None);

        public static readonly PerkConditionType InterruptSuccess = new PerkConditionType("interrupt_success",
            PerkConditionLogics.InterruptSuccess, BattleTargetType.Self);

        /// <summary>
        /// Only the card type is fixed here; no comparison type is set, unlike the HP and duration
        /// conditions.
        /// </summary>
        public static readonly PerkConditionType EnemyUseDefense = new PerkConditionType("enemy_using_defense",
            PerkConditionLogics.CardUseByDefenseType, BattleTargetType.Enemy, new PerkValidationParams()
            {
                CardType = CardType.Defense,
            });

        public static readonly PerkConditionType EnemyHPLess = new PerkConditionType("enemy_hp_less",
            PerkConditionLogics.OnHP, BattleTargetType.Enemy, new PerkValidationParams()
            {ComparisonType = PerkValidationLogicBase.ComparisonType.LessThanOrEqual});

        public static readonly PerkConditionType PlayerHPLess = new PerkConditionType("player_hp_less",
            PerkConditionLogics.OnHP, BattleTargetType.Self, new PerkValidationParams()
            {ComparisonType = PerkValidationLogicBase.ComparisonType.LessThanOrEqual});

        public static readonly PerkConditionType LastAttackDurationLess = new PerkConditionType("last_attack_duration_less",
            PerkConditionLogics.LastAttackDuration, BattleTargetType.Self, new PerkValidationParams()
            {ComparisonType = PerkValidationLogicBase.ComparisonType.LessThanOrEqual});

        /// <summary>
        /// The constructor is public, so instances beyond the listed ones can be built; parameters
        /// is null when omitted.
        /// </summary>
        public PerkConditionType(string value, PerkConditionLogicBase activationHandler, BattleTargetType target,
            PerkValidationParams parameters = null) : base(value)
        {
            this.ActivationHandler = activationHandler;
            this.Target = target;
            this.Parameters = parameters;
        }
    }
}
