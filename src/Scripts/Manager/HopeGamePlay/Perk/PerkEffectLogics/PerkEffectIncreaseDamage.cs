/*
 * Adds the perk value to the final damage increase when activated and takes it off when
 * deactivated; the two calls must be paired, or the modifier stays changed.
 */
namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkEffectIncreaseDamage : PerkEffectBase
    {
        public override ExecutionType Execution => ExecutionType.None;

        protected override void OnActivated(PlayerPerk perk)
        {
            base.OnActivated(perk);
            
            perk.Controller.EffectValues.ModifyFinalDamageIncrease(perk.EquipmentPerkValue);
        }

        protected override void OnDeactivated(PlayerPerk perk)
        {
            base.OnDeactivated(perk);
            
            perk.Controller.EffectValues.ModifyFinalDamageIncrease(-perk.EquipmentPerkValue);
        }
    }
}
