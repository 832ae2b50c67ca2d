/*
 * Builds toggles from a subclass-supplied prefab under one ToggleGroup and relays whichever toggle
 * gets switched on, storing its data as CurrentData and re-raising it through its own DataChanged
 * event. Subclasses call AddElement once per data item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.UI
{
    public abstract class BaseTAToggleWithEventHolder<T> : MonoBehaviour
    {
        public event Action<T> DataChanged;

        [SerializeField]
        protected ToggleGroup group = null;

        public T CurrentData => currentData;

        protected T currentData;

        protected abstract BaseTAToggleWithEvent<T> togglePrefab { get; }

        protected virtual BaseTAToggleWithEvent<T> AddElement(T data)
        {
            BaseTAToggleWithEvent<T> toggle = Instantiate(togglePrefab);
            // Passing false keeps the prefab's local layout values rather than preserving its
            // world position.
            toggle.transform.SetParent(group.transform, false);
            toggle.group = group;

            toggle.SetData(data);
            toggle.DataChanged += OnDataChanged;

            return toggle;
        }

        protected virtual void OnDataChanged(T data)
        {
            currentData = data;
            if (DataChanged != null)
            {
                DataChanged(data);
            }
        }
    }
}
