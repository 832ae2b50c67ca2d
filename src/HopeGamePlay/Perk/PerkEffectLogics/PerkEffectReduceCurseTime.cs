/*
 * When activated, shortens the owner's active curse by the perk value times 1000; a perk value of
 * 2 passes -2000 to ModifyDuration.
 */
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectReduceCurseTime : PerkEffectBase
    {
        public override ExecutionType Execution => ExecutionType.OnActivation;
        
        protected override void OnExecute(PlayerPerk perk)
        {
            Curse appliedCurse = perk.Owner.StatusEffectController.GetEffect<Curse>();
            
            Debug.Assert(appliedCurse != null, "PerkEffectReduceCurseTime executed while not cursed");

            // The assert only reports, so this check is what returns without change when the owner
            // has no curse.
            if (appliedCurse == null)
            {
                return;
            }
            
            FP reduceTime = perk.EquipmentPerkValue * 1000;
            appliedCurse.ModifyDuration(-reduceTime);
        }
    }
}
