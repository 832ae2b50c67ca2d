using System;
using System.Collections.Generic;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Keeps every created plain (non-MonoBehaviour) singleton so that a game restart can drop them all.
    /// </summary>
    public abstract class Singleton
    {
        private static readonly List<Action> clearActions = new List<Action>();

        public static void ClearAllSingleton()
        {
            Action[] actions = clearActions.ToArray();
            clearActions.Clear();
            for (int i = actions.Length - 1; i >= 0; i--)
            {
                actions[i]();
            }
        }

        protected static void RegisterClear(Action clear)
        {
            clearActions.Add(clear);
        }
    }

    /// <summary>
    /// Lazily created single instance of <typeparamref name="T"/>; the next access after a clear creates a fresh one.
    /// </summary>
    public class Singleton<T> : Singleton where T : class, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                    RegisterClear(ClearInstance);
                }
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        protected virtual void Clear()
        {
        }

        private static void ClearInstance()
        {
            Singleton<T> singleton = instance as Singleton<T>;
            instance = null;
            if (singleton != null)
            {
                singleton.Clear();
            }
        }
    }
}
