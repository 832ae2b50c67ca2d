/*
 * Binds an exact from/to state pair to the scene to load when that change happens.
 * GameSceneManager looks these up after each state change and calls LoadScene, which here starts
 * an asynchronous load by scene name.
 */
using TaltaTix.GameState;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TaltaTix.GameScene
{
    public class GameSceneTransition
    {
        public readonly GameStateTransitionKey StateTransitionKey;
        public readonly string TargetSceneName;

        public GameSceneTransition(int fromGameStateID, int toGameStateID, string targetSceneName)
        {
            // GameSceneManager matches exact ID pairs only and has no wildcard fallback, so an
            // AnyState end could never be matched as a wildcard.
            Debug.Assert(fromGameStateID != GameStateModel.AnyState && toGameStateID != GameStateModel.AnyState,
             "GameSceneTransition don't support GameStateModel.AnyState");

            StateTransitionKey = new GameStateTransitionKey(fromGameStateID, toGameStateID);
            TargetSceneName = targetSceneName;

            Debug.Assert(!string.IsNullOrEmpty(TargetSceneName));
        }

        public virtual void LoadScene()
        {
            SceneManager.LoadSceneAsync(TargetSceneName);
        }

        public override string ToString()
        {
            return string.Format("TransitionKey: {0}, TargetSceneName: {1}", StateTransitionKey.ToString(), TargetSceneName);
        }
    }
}
