/*
 * While active, adds the perk value to the max HP increase, and on activation also heals the
 * effect target by max HP times that value; deactivation removes only the increase.
 */
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectIncreaseMaxHP : PerkEffectBase
    {
        public override ExecutionType Execution => ExecutionType.None;

        protected override void OnActivated(PlayerPerk perk)
        {
            base.OnActivated(perk);
            
            perk.Controller.EffectValues.ModifyMaxHPIncrease(perk.EquipmentPerkValue);
            
            // MaxHP is read after the increase is recorded: a max HP of 1000 with a value of 0.1
            // heals 100.
            FP healAmount = perk.EffectTarget.BattleController.MaxHP * perk.EquipmentPerkValue; // EquipmentPerkValue is percentage in this case
            perk.EffectTarget.BattleController.AddHP(healAmount, BattleTransactionSource.Battle, false);
        }

        protected override void OnDeactivated(PlayerPerk perk)
        {
            base.OnDeactivated(perk);
            
            perk.Controller.EffectValues.ModifyMaxHPIncrease( - perk.EquipmentPerkValue);
        }
    }
}
