/*
 * Compares the time left in the current timer state with the configured value, but only during
 * NormalBattle.
 */
using TaltaTix.Hope.Battle.Timer;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionRemainingRoundTime : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Update;


        public override  bool IsConditionValid(PlayerPerk perk)
        {
            // Outside NormalBattle, for example in Overtime, this returns false without comparing,
            // so a remaining-time perk never holds there.
            if (MonoSingleton<MainGameplayManager>.Instance.TimerStateMachine.CurrentState.StateType !=
                BattleTimerStateType.NormalBattle)
            {
                return false;
            }

            FP expectedTime = GetConditionValueFP(perk);
            FP remainingTime = MonoSingleton<MainGameplayManager>.Instance.TimerStateMachine.CurrentState.TimeLeft;

            return IsComparisonValid(expectedTime, remainingTime, perk.Condition.Parameters);
        }
    }
}
