/*
 * Replay-specific battle scene transition that passes its states and scene name straight to
 * BattleSceneTransition.
 */
namespace TaltaTix.Hope.Battle
{
    class ReplaySceneTransition : BattleSceneTransition
    {
        public ReplaySceneTransition(int fromGameStateID, int toGameStateID, string targetSceneName) : base(fromGameStateID, toGameStateID, targetSceneName)
        {
        }
    }
}
