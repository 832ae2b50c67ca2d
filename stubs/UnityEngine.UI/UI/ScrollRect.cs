// Stand-in for Unity's UnityEngine.UI.ScrollRect: headless, nothing is drawn and the content is not moved.
// Holds the normalized scroll position (each axis within 0 and 1, raising onValueChanged when it changes)
// and the velocity, which StopMovement clears.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        /// <summary>
        /// Stored, not derived from the content as in Unity; it starts at the left top.
        /// </summary>
        private Vector2 position = new Vector2(0f, 1f);

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            get { return position; }
            set
            {
                Vector2 clamped = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (clamped.x == position.x && clamped.y == position.y)
                {
                    return;
                }
                position = clamped;
                // Raised at once; Unity raises it from LateUpdate after the content has moved.
                m_OnValueChanged.Invoke(position);
            }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { normalizedPosition = new Vector2(position.x, value); }
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
