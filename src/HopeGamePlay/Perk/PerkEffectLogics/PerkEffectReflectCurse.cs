/*
 * When activated, rolls a chance to copy the owner's active curse onto the opponent. The copy
 * takes the same config, interval, duration and damage percent, and is flagged as reflected.
 * Because the flag is checked before reflecting, a curse that was itself reflected is never sent
 * back, which keeps two players with this perk from bouncing one curse between them.
 */
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectReflectCurse : PerkEffectBase
    {
        public override ExecutionType Execution => ExecutionType.OnActivation;

        protected override void OnExecute(PlayerPerk perk)
        {
            Curse ownerCurse = perk.Owner.StatusEffectController.GetEffect<Curse>();
            Debug.Assert(ownerCurse != null, "reflecting curse while not cursed");
            if (ownerCurse == null)
            {
                return;
            }

            FP reflectRate = perk.EquipmentPerkValue;
            FP random = MonoSingleton<MainGameplayManager>.Instance.Randomizer.NextFP();

            // With a perk value of 0.25, a roll of 0.2 reflects because 0.2 <= 0.25, while a roll
            // of 0.3 does not.
            bool isReflected = random <= reflectRate && !ownerCurse.ReflectedCurse;
            if (isReflected)
            {
                ReflectCurse(perk, ownerCurse);
            }
        }

        private void ReflectCurse(PlayerPerk perk, Curse ownerCurse)
        {
            FP interval = ownerCurse.Interval;
            FP duration = ownerCurse.Duration;
            FP damagePercent = ownerCurse.DamagePercent;
            
            Curse curse = new Curse();
            
            curse.Init(perk.Owner.Other, ownerCurse.Config, interval, duration, damagePercent);
            curse.SetAsReflectedCurse();
            perk.Owner.Other.StatusEffectController.ApplyEffect(curse);
        }
    }
}
