/*
 * Keeps released objects on a stack. Get pops one or creates a new one and then runs the get
 * action. Release runs the release action and then pushes the object back. Each object should be
 * released once per Get, because a second release stacks it twice.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Reuses released objects instead of allocating new ones (backs <see cref="ListPool{T}"/>).
    /// </summary>
    internal class ObjectPool<T> where T : new()
    {
        private readonly Stack<T> stack = new Stack<T>();
        private readonly Action<T> actionOnGet;
        private readonly Action<T> actionOnRelease;

        public ObjectPool(Action<T> actionOnGet, Action<T> actionOnRelease)
        {
            this.actionOnGet = actionOnGet;
            this.actionOnRelease = actionOnRelease;
        }

        public T Get()
        {
            // Objects come back last-released first.
            T element = stack.Count > 0 ? stack.Pop() : new T();
            actionOnGet?.Invoke(element);
            return element;
        }

        public void Release(T element)
        {
            actionOnRelease?.Invoke(element);
            stack.Push(element);
        }
    }
}
