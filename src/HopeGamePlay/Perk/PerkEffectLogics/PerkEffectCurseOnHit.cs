/*
 * On the final hit of an attack, builds a curse from the perk's data, applies it to the opponent
 * of the effect target through that player's status effect controller, and records the resulting
 * effect on the hit info.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectCurseOnHit : PerkEffectOnHitBase
    {
        protected override void OnExecute(PlayerPerk perk, BattleHitInfo hitInfo, bool isLastHit)
        {
            if (!isLastHit)
            {
                return;
            }
            
            // Both times are multiplied by 1000, so a perk value of 3 gives a duration of 3000;
            // the damage percent from minor effect 1 is used as read.
            FP interval = GetMinorEffect2FP(perk) * 1000;
            FP duration = perk.EquipmentPerkValue * 1000;
            FP damagePercent = GetMinorEffect1FP(perk);
            
            Curse curse = new Curse();
            ConfiguredCardEffect curseConfig = new ConfiguredCardEffect(CardEffectType.EnemyCurse, new CardEffectParameter[] { CardEffectParameter.expireOnDuration });
            
            curse.Init(perk.EffectTarget.Other, curseConfig, interval, duration, damagePercent);
            StatusEffect appliedCurse = perk.EffectTarget.Other.StatusEffectController.ApplyEffect(curse);
            
            hitInfo.AddAppliedEffect(appliedCurse);
        }
    }
}
