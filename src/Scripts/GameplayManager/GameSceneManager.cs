/*
 * Loads scenes in response to game state changes. Init registers scene transitions keyed by exact
 * from/to state IDs and subscribes to the state manager's StateChanged and to Unity's active-scene
 * event. A matching state change raises SceneChanging, sets IsLoading and hands the transition to
 * the load handler. The next active-scene change clears IsLoading and raises SceneChanged.
 */
using TaltaTix.GameState;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace TaltaTix.GameScene
{
    public class GameSceneManager : Singleton<GameSceneManager>
    {
        public delegate void SceneChangeHandler(string scene);
        public event SceneChangeHandler SceneChanging;
        public event SceneChangeHandler SceneChanged;
        readonly Dictionary<GameStateTransitionKey, GameSceneTransition> transitions;

        public delegate void SceneLoadHandler(GameSceneTransition transition);
        SceneLoadHandler sceneLoadHandler;

        public GameSceneManager()
        {
            transitions = new Dictionary<GameStateTransitionKey, GameSceneTransition>();
        }

        public Scene CurrentScene
        {
            get
            {
                return SceneManager.GetActiveScene();
            }
        }

        public bool IsLoading { get; private set; }
        public bool IsInitialized { get; private set; }

        public void Init(IEnumerable<GameSceneTransition> transitions)
        {
            foreach (var transition in transitions)
            {
                this.transitions.Add(transition.StateTransitionKey, transition);
            }

            GameStateManager.Instance.StateChanged += OnGameStateChange;
            SceneManager.activeSceneChanged += OnUnitySceneChanged;

            // Init overwrites any handler set earlier with this default, so SetSceneLoadHandler
            // takes effect only when called after Init.
            sceneLoadHandler = LoadScene;
            IsInitialized = true;

            // If the state machine is already initialized, entry into its current state is
            // replayed from ZeroState, so the key is (InvalidState, current ID). A scene
            // transition registered with InvalidState as its from-side therefore loads the
            // starting scene.
            if (GameStateManager.Instance.IsInitialized)
            {
                OnGameStateChange(GameStateModel.ZeroState, GameStateManager.Instance.CurrentState, GameStateTransition.ZeroTransition);
            }
        }

        public void SetSceneLoadHandler(SceneLoadHandler handler)
        {
            sceneLoadHandler = handler;
        }

        private void OnGameStateChange(GameStateModel oldState, GameStateModel newState, GameStateTransition transition)
        {
            var key = new GameStateTransitionKey(oldState.StateID, newState.StateID);

            GameSceneTransition sceneTransition;
            if (transitions.TryGetValue(key, out sceneTransition))
            {
                StartLoadScene(sceneTransition);
            }
        }

        private void StartLoadScene(GameSceneTransition transition)
        {
            if (SceneChanging != null)
            {
                SceneChanging(transition.TargetSceneName);
            }

            IsLoading = true;
            // A custom handler replaces transition.LoadScene entirely, and IsLoading stays true
            // until Unity reports an active-scene change.
            sceneLoadHandler(transition);
        }

        private void LoadScene(GameSceneTransition transition)
        {
            transition.LoadScene();
        }

        private void OnUnitySceneChanged(Scene oldScene, Scene newScene)
        {
            IsLoading = false;
            if (SceneChanged != null)
            {
                SceneChanged(newScene.name);
            }
        }
    }
}
