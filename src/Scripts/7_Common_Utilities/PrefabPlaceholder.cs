using UnityEngine;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Marks where a shared prefab (top bar, NPC panel, card holder...) goes inside another prefab; the prefab is
    /// instantiated as its child on demand.
    /// </summary>
    public class PrefabPlaceholder : MonoBehaviour
    {
        [SerializeField]
        private GameObject prefab;

        public T Instantiate<T>() where T : Component
        {
            GameObject instance = Instantiate(prefab, transform, false);
            T component = instance.GetComponentInChildren<T>(true);
            if (component == null)
            {
                // Without the prefab's asset data the copy is blank: give it the component the prefab holds.
                component = instance.AddComponent<T>();
            }
            return component;
        }
    }
}
