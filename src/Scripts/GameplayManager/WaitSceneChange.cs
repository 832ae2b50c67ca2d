/*
 * Coroutine yield instruction that keeps waiting until GameSceneManager next raises SceneChanged
 * and then unsubscribes itself; it subscribes when constructed, so create it before the scene
 * change can fire.
 */
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.GameScene
{
    public class WaitSceneChanged : CustomYieldInstruction
    {
        bool isSceneChanged = false;

        public WaitSceneChanged()
        {
            Singleton<GameSceneManager>.Instance.SceneChanged += OnSceneChanged;
        }

        public override bool keepWaiting
        {
            get
            {
                return !isSceneChanged;
            }
        }

        void OnSceneChanged(string scene)
        {
            Singleton<GameSceneManager>.Instance.SceneChanged -= OnSceneChanged;
            isSceneChanged = true;
        }
    }
}
