/*
 * Update-time condition that holds only while the battle timer state machine's current state is
 * Overtime; it reads no condition value from the perk.
 */
using TaltaTix.Hope.Battle.Timer;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionOvertime : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.Update;

        public override  bool IsConditionValid(PlayerPerk perk)
        {
            return MonoSingleton<MainGameplayManager>.Instance.TimerStateMachine.CurrentState.StateType ==
                   BattleTimerStateType.Overtime;
        }
    }
}
