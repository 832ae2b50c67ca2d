// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent): headless. Runtime listeners only; they are
// not serialized, so Instantiate gives the clone an empty event as Unity does for runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private List<Delegate> listeners = new List<Delegate>();

        private List<Delegate> Listeners
        {
            get { return listeners ?? (listeners = new List<Delegate>()); }
        }

        internal void Add(Delegate call)
        {
            if (call != null)
            {
                Listeners.Add(call);
            }
        }

        /// <summary>
        /// This removes only the last registration of an equal delegate. Unity's RemoveListener
        /// removes every runtime registration of that target and method.
        /// </summary>
        internal void Remove(Delegate call)
        {
            int index = Listeners.LastIndexOf(call);
            if (index >= 0)
            {
                Listeners.RemoveAt(index);
            }
        }

        internal void Raise(Action<Delegate> call)
        {
            foreach (Delegate d in Listeners.ToArray())
            {
                call(d);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            Raise(d => ((UnityAction)d)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            Raise(d => ((UnityAction<T0>)d)(arg0));
        }
    }
}
