/*
 * Receives notifications when battle states start, end or fail; a failure also carries a
 * FailReason and an error message.
 */
namespace TaltaTix.Hope.Battle
{
    public interface IBattleStateEventHandler
    {
        void OnStateStarted(StateType stateType);
        void OnStateEnded(StateType stateType);
        void OnStateFailed(StateType stateType, FailReason reason, string errorMessage);
    }
}
