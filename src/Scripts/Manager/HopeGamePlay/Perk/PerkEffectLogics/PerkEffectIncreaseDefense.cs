/*
 * While active, raises the base defense increase by the perk value; deactivation applies the
 * negated value, which undoes it only when each activation has one matching deactivation.
 */
namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectIncreaseDefense : PerkEffectBase
    {
        public override ExecutionType Execution => ExecutionType.None;

        protected override void OnActivated(PlayerPerk perk)
        {
            base.OnActivated(perk);
            
            perk.Controller.EffectValues.ModifyBaseDefenseIncrease(perk.EquipmentPerkValue);
        }

        protected override void OnDeactivated(PlayerPerk perk)
        {
            base.OnDeactivated(perk);
            
            perk.Controller.EffectValues.ModifyBaseDefenseIncrease(-perk.EquipmentPerkValue);
        }
    }
}
