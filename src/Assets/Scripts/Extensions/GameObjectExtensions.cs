/*
 * Extension helpers for GameObject and MonoBehaviour. They fetch a component or add it if absent,
 * build a slash-separated hierarchy path, and run a coroutine whose exceptions are logged to
 * ErrorTrackerManager instead of being thrown. StartSafeCoroutine wraps the given enumerator in
 * SafeCoroutine, which steps it by hand so that each MoveNext call sits inside a try block.
 */
using System.Collections;
using System.Collections.Generic;
using TaltaTix.ErrorTracker;
using UnityEngine;

namespace System.GameObjectExtensions
{
    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject target) where T : Component
        {
            T component = target.GetComponent<T>();

            if (component == null)
            {
                component = target.AddComponent(typeof(T)) as T;
            }

            return component;
        }

        /// <summary>
        /// Gets the path of the hierarchy the GameObject is in
        /// </summary>
        /// <param name="gameObject">Target GameObject</param>
        public static string GetHierarchyPath(this GameObject gameObject)
        {
            if (gameObject == null)
            {
                return string.Empty;
            }

            var path = new List<string>();
            // Walks from the object up to the root, inserting each name at the front. A child Arm
            // under Body under Root yields Root/Body/Arm; a null object gives an empty string.
            for (var t = gameObject.transform; t != null; t = t.parent)
            {
                path.Insert(0, t.name);
            }

            return string.Join("/", path);
        }

        public static Coroutine StartSafeCoroutine(this MonoBehaviour behaviour, IEnumerator coroutine)
        {
            return behaviour.StartCoroutine(SafeCoroutine(coroutine));
        }

        private static IEnumerator SafeCoroutine(IEnumerator coroutine)
        {
            while (true)
            {
                object current;
                // C# forbids yield return inside a try that has a catch. So the step and the read
                // of Current happen in the try, and the yield comes after it.
                try
                {
                    if (!coroutine.MoveNext())
                    {
                        break;
                    }
                    current = coroutine.Current;
                }
                catch (Exception e)
                {
                    ErrorTrackerManager.Log(e.Message, e.StackTrace, LogType.Error);
                    break;
                }

                yield return current;
            }
        }
    }
}
