/*
 * Update-time condition that holds while the condition target's battle controller reports being
 * knocked down.
 */
namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionOnGround : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Update;
        
        public override  bool IsConditionValid(PlayerPerk perk)
        {
            return perk.ConditionTarget.BattleController.IsKnockedDown;
        }
    }
}
