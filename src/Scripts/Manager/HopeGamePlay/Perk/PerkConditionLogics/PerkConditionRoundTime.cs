/*
 * Compares the elapsed time of whatever timer state is current with the configured value; unlike
 * the remaining-time condition, it applies in every state, including Overtime.
 */
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionRoundTime : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Update;
        
        public override  bool IsConditionValid(PlayerPerk perk)
        {
            FP condition = GetConditionValueFP(perk);
            FP elapsedTime = MonoSingleton<MainGameplayManager>.Instance.TimerStateMachine.CurrentState.GetElapsedTime();

            return IsComparisonValid(condition, elapsedTime, perk.Condition.Parameters);
        }
    }
}
