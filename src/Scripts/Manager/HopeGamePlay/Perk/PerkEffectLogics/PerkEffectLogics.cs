/*
 * Holds one shared, read-only instance of each perk effect logic for perks to reference. Every
 * perk and player uses the same object, and all per-perk data is passed in as the PlayerPerk
 * argument, so any field added to an effect class would be shared by every perk that uses it.
 */
namespace TaltaTix.Hope.MainGameplay.Perk
{
    public static class PerkEffects
    {
        public static readonly PerkEffectIncreaseCardLevelByType IncreaseCardLevelByType = new PerkEffectIncreaseCardLevelByType();
        public static readonly PerkEffectIncreaseForwardMovementSpeed IncreaseForwardMovementSpeed = new PerkEffectIncreaseForwardMovementSpeed();
        public static readonly PerkEffectStealHPOnHit StealHPOnHit = new PerkEffectStealHPOnHit();
        /// <summary>
        /// ReflectDamageOnGetHit, CurseOnHit and ExtendCurseTimeOnHit derive from the on-hit base,
        /// so callers must use the three-argument Execute with hit info; the one-argument Execute
        /// throws for them.
        /// </summary>
        public static readonly PerkEffectReflectDamageOnGetHit ReflectDamageOnGetHit = new PerkEffectReflectDamageOnGetHit();
        public static readonly PerkEffectDamageReduction DamageReduction = new PerkEffectDamageReduction();
        public static readonly PerkEffectIncreaseDamage IncreaseDamage = new PerkEffectIncreaseDamage();
        public static readonly PerkEffectIncreaseDefense IncreaseDefense = new PerkEffectIncreaseDefense();
        public static readonly PerkEffectIncreaseAttack IncreaseAttack = new PerkEffectIncreaseAttack();
        public static readonly PerkEffectIncreaseMaxHP IncreaseMaxHP = new PerkEffectIncreaseMaxHP();
        public static readonly PerkEffectCurseOnHit CurseOnHit = new PerkEffectCurseOnHit();
        public static readonly PerkEffectReflectCurse ReflectCurse = new PerkEffectReflectCurse();
        public static readonly PerkEffectReduceCurseTime ReduceCurseTime = new PerkEffectReduceCurseTime();
        public static readonly PerkEffectCurseTimeExtendOnHit ExtendCurseTimeOnHit = new PerkEffectCurseTimeExtendOnHit();
        public static readonly PerkEffectIncreaseCurseDamage IncreaseCurseDamage = new PerkEffectIncreaseCurseDamage();
        public static readonly PerkEffectExtraStamina ExtraStamina = new PerkEffectExtraStamina();
        public static readonly PerkEffectIncreaseBlockBreakChance IncreaseBlockBreakChance = new PerkEffectIncreaseBlockBreakChance();
        public static readonly PerkEffectIncreaseHealEffectiveness IncreaseHealEffectiveness = new PerkEffectIncreaseHealEffectiveness();
        public static readonly PerkEffectStaminaCostReduce StaminaCostReduce = new PerkEffectStaminaCostReduce();
        /// <summary>
        /// Shares the stamina cost rule of the StaminaCostReduce entry, but is valid only for
        /// multi-hit attack cards.
        /// </summary>
        public static readonly PerkEffectMultiHitStaminaCostReduce MultiHitStaminaCostReduce = new PerkEffectMultiHitStaminaCostReduce();
    }
}
