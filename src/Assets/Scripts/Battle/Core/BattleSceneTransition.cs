// A scene transition into the battle scene; SceneTransitionHandler runs these through its battle routines.
using TaltaTix.GameScene;

namespace TaltaTix.Hope.Battle
{
    public class BattleSceneTransition : GameSceneTransition
    {
        public BattleSceneTransition(int fromGameStateID, int toGameStateID, string targetSceneName)
            : base(fromGameStateID, toGameStateID, targetSceneName)
        {
        }
    }
}
