/*
 * Holds one shared, read-only instance of each condition logic so perks can refer to them without
 * allocating. Each instance is shared by every perk and player, and each evaluation receives the
 * perk as an argument, so any field added to a condition class would be shared across all of them.
 */
namespace TaltaTix.Hope.MainGameplay.Perk
{
    public static class PerkConditionLogics
    {
        public static readonly PerkConditionTrueOnStart TrueOnStart = new PerkConditionTrueOnStart();
        public static readonly PerkConditionRoundTime RoundTime = new PerkConditionRoundTime();
        public static readonly PerkConditionRemainingRoundTime RemainingRoundTime = new PerkConditionRemainingRoundTime();
        public static readonly PerkConditionWeaponType WeaponType = new PerkConditionWeaponType();
        public static readonly PerkConditionOvertime Overtime = new PerkConditionOvertime();
        /// <summary>
        /// Its trigger is StatusEffect and its one-argument check throws, so callers must use the
        /// overload that takes the status effect.
        /// </summary>
        public static readonly PerkConditionStatusEffect StatusEffect = new PerkConditionStatusEffect();
        public static readonly PerkConditionCardUse CardUse = new PerkConditionCardUse();
        public static readonly PerkConditionCardUseByStamina CardUseByStamina = new PerkConditionCardUseByStamina();
        public static readonly PerkConditionCardUseByDefenseType CardUseByDefenseType = new PerkConditionCardUseByDefenseType();
        public static readonly PerkConditionCardUseWithinAttackDuration CardUseWithinAttackDuration = new PerkConditionCardUseWithinAttackDuration();
        public static readonly PerkConditionCardUseHeal HealCardUse = new PerkConditionCardUseHeal();
        public static readonly PerkConditionCardUseHealSuccess HealCardSuccess = new PerkConditionCardUseHealSuccess();
        public static readonly PerkConditionCardUseDefenseSuccess CardUseDefenseSuccess = new PerkConditionCardUseDefenseSuccess();
        public static readonly PerkConditionCardUseAttackGetHitType CardUseAttackGetHitType = new PerkConditionCardUseAttackGetHitType();
        public static readonly PerkConditionOnGround OnGround = new PerkConditionOnGround();
        public static readonly PerkConditionHP OnHP = new PerkConditionHP();
        public static readonly PerkConditionNotInRange NotInRange = new PerkConditionNotInRange();
        public static readonly PerkConditionLastAttackDuration LastAttackDuration = new PerkConditionLastAttackDuration();
        /// <summary>
        /// Derives from the on-hit base, so it must be evaluated with hit info and the last-hit
        /// flag.
        /// </summary>
        public static readonly PerkConditionInterruptSuccess InterruptSuccess = new PerkConditionInterruptSuccess();
    }
}
