/*
 * Scene transition variant that loads the target level through PhotonNetwork.LoadLevel instead of
 * Unity's SceneManager, and keeps its base's key and scene-name checks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TaltaTix.GameScene
{
    public class PhotonSceneTransition : GameSceneTransition
    {
        public PhotonSceneTransition(int fromGameStateID, int toGameStateID, string targetSceneName)
            : base(fromGameStateID, toGameStateID, targetSceneName)
        {
        }

        public override void LoadScene()
        {
            PhotonNetwork.LoadLevel(TargetSceneName);
        }
    }
}
