using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TaltaTix.UI
{
    /// <summary>
    /// Attaches pointer callbacks to any UI object without a dedicated component.
    /// </summary>
    public static class UIEventsHelper
    {
        /// <summary>Calls <paramref name="callback"/> when the pointer is pressed on <paramref name="target"/>.</summary>
        public static void AddMousePressListener(GameObject target, Action callback)
        {
            MousePressListener listener = target.GetComponent<MousePressListener>();
            if (listener == null)
            {
                listener = target.AddComponent<MousePressListener>();
            }
            listener.Pressed += callback;
        }

        private class MousePressListener : MonoBehaviour, IPointerDownHandler
        {
            public event Action Pressed;

            public void OnPointerDown(PointerEventData eventData)
            {
                Pressed?.Invoke();
            }
        }
    }
}
