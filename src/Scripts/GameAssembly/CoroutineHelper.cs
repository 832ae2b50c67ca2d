/*
 * Stores the most recently awakened instance in the static Instance; any later Awake replaces it.
 */
using UnityEngine;

namespace TaltaTix.Hope.Utilities
{
    public class GlobalCoroutineStarter : MonoBehaviour
    {
        public static GlobalCoroutineStarter Instance;

        private void Awake()
        {
            Instance = this;
        }
    }
}
