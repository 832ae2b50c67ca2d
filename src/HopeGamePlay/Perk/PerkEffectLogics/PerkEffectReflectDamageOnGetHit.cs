/*
 * Runs as an OnGetHit effect on every hit, not only the last. It rolls minor effect 1 as a chance,
 * and on success removes HP from the opponent of the effect target equal to the hit's unblocked
 * damage times the perk value.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectReflectDamageOnGetHit : PerkEffectOnHitBase
    {
        public override ExecutionType Execution => ExecutionType.OnGetHit;

        protected override void OnExecute(PlayerPerk perk, BattleHitInfo hitInfo, bool isLastHit)
        {
            FP reflectChance = GetMinorEffect1FP(perk);
            FP random = MonoSingleton<MainGameplayManager>.Instance.Randomizer.NextFP();

            bool isReflected = random <= reflectChance;
            if (isReflected)
            {
                ReflectDamage(perk, hitInfo);
            }
        }

        private void ReflectDamage(PlayerPerk perk, BattleHitInfo hitInfo)
        {
            FP originalDamage = hitInfo.UnblockedDamage;
            FP reflectNormalizedRate = perk.EquipmentPerkValue;
            // For example, 40 unblocked damage with a perk value of 0.5 reflects 20.
            FP reflectedDamage = originalDamage * reflectNormalizedRate;

            perk.EffectTarget.Other.BattleController.ReduceHP(reflectedDamage, BattleTransactionSource.Battle);
        }
    }
}
