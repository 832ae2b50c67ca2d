using UnityEngine;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Base of every MonoBehaviour singleton; a game restart destroys those with <see cref="DestroyOnGameRestart"/> set.
    /// </summary>
    public abstract class MonoSingleton : MonoBehaviour
    {
        public bool DestroyOnGameRestart { get; protected set; } = true;

        public void Destroy()
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Single instance of <typeparamref name="T"/>: the one in the scene, or a new GameObject holding it when there is none,
    /// kept across scene loads until a game restart destroys it.
    /// </summary>
    public class MonoSingleton<T> : MonoSingleton where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                        DontDestroyOnLoad(instance.gameObject);
                    }
                }
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        public virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                Debug.LogWarningFormat("Duplicate {0} destroyed", typeof(T).Name);
                Destroy(gameObject);
            }
        }

        public virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
