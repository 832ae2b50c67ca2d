using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TaltaTix.Utilities {

    public static class GameRestart {
        public static bool IsRestarting {
            get { return restartGameObject != null; }
        }

        private static GameObject restartGameObject;

        public static void RestartGame(string sceneName,
                                       HashSet<string> excludedObjectNameList) {
            if (restartGameObject != null) {
                Debug.Assert(false, "Calling restart game during restart!");
                return;
            }

            restartGameObject = new GameObject("restart");
            RestartBehaviour behaviour =
                restartGameObject.AddComponent<RestartBehaviour>();
            behaviour.StartCoroutine(behaviour.RestartGameRoutine(sceneName, excludedObjectNameList));
        }

        class RestartBehaviour : MonoBehaviour {
            public IEnumerator RestartGameRoutine(string sceneName,
                                                  HashSet<string> excludedObjectNameList) {
                // Destroy all singletons first
                Singleton.ClearAllSingleton();

                // Now destroy all game objects, mainly the ones that's created
                // by MonoSingleton.cs instance
                Transform[] allTransforms = GameObject.FindObjectsOfType<Transform>();
                foreach (var transform in allTransforms) {
                    MonoSingleton monoSingleton = transform.GetComponent<MonoSingleton>();
                    if (monoSingleton != null) {
                        if (monoSingleton.DestroyOnGameRestart) {
                            monoSingleton.Destroy();
                        }
                    } else if (excludedObjectNameList.Contains(transform.name) == false &&
                               transform.parent == null &&
                               transform.gameObject != restartGameObject) {
#if UNITY_EDITOR
                        transform.name = "Destroying_On_Restart";
#endif
                        GameObject.Destroy(transform.gameObject);
                    }
                }

                yield return null;

                SceneManager.LoadScene(sceneName);
            }
        }
    }
}
