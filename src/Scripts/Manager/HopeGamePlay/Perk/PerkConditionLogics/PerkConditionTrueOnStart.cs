/*
 * Start-time condition that holds only while the perk has not yet been activated.
 */
namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionTrueOnStart : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Start;
        
        public override  bool IsConditionValid(PlayerPerk perk)
        {
            return !perk.IsActivated;
        }
    }
}
