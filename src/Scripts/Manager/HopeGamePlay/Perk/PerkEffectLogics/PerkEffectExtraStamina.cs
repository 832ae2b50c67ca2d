/*
 * On activation, adds stamina equal to the perk value to the effect target; a value of 15 adds 15
 * stamina.
 */
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectExtraStamina : PerkEffectBase
    {
        public override ExecutionType Execution => ExecutionType.OnActivation;

        protected override void OnExecute(PlayerPerk perk)
        {
            FP extraStamina = perk.EquipmentPerkValue;
            perk.EffectTarget.BattleController.AddStamina(extraStamina, BattleTransactionSource.Battle);
        }
    }
}
