/*
 * On the final hit, lengthens the opponent's current curse by the perk value times 1000, but only
 * when that curse is the same object whose status effect triggered this perk.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectCurseTimeExtendOnHit : PerkEffectOnHitBase
    {
        protected override void OnExecute(PlayerPerk perk, BattleHitInfo hitInfo, bool isLastHit)
        {
            if (!isLastHit)
            {
                return;
            }

            Curse appliedCurse = perk.EffectTarget.Other.StatusEffectController.GetEffect<Curse>();
            Curse triggerCurse = perk.TriggeredStatusEffect as Curse;
        
            Debug.Assert(triggerCurse != null, "PerkEffectCurseTimeExtendOnHit will work only when the perk is activated by PerkConditionStatusEffect for Curse status effect");
            
            // The identity check skips the extension when no curse is applied or when the curse
            // now on the opponent is a different object from the triggering one.
            if (appliedCurse != null && appliedCurse == triggerCurse)
            {
                FP extendTime = perk.EquipmentPerkValue * 1000;
                appliedCurse.ModifyDuration(extendTime);
            }
        }
    }
}
