/*
 * Snaps a ScrollRect's content against the nearest edge of the enclosing canvas when a drag ends,
 * keeping it inside along that axis. Start caches half the canvas and content sizes, then snaps
 * once so the initial position obeys the same rule.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TaltaTix.Log.UI
{
    public class ValriVexUIDragLimit : ScrollRect
    {
        private float halfCanvasResolutionWidth;
        private float halfCanvasResolutionHeight;

        /// <summary>
        /// Has to be set to the content's size by hand; it is not read from the content's
        /// RectTransform.
        /// </summary>
        [SerializeField]
        private Vector2 contentSize;
        private Vector2 halfContentSize;

        protected override void Start()
        {
            base.Start();
            Rect rect = GetComponentInParent<Canvas>().GetComponent<RectTransform>().rect;
            halfCanvasResolutionWidth = rect.width / 2;
            halfCanvasResolutionHeight = rect.height / 2;
            halfContentSize = contentSize / 2;
            OnEndDrag(null);
        }

        private Vector2 GetScreenRatio(Vector2 anchoredPosition)
        {
            // Each axis gives its distance past half the canvas as a fraction of that half. With a
            // 1920x1080 canvas and position (700, 100): x = (700-960)/960 ≈ -0.27 and y =
            // (100-540)/540 ≈ -0.81, so x is nearer its edge.
            float x = (Mathf.Abs(anchoredPosition.x) - halfCanvasResolutionWidth) / halfCanvasResolutionWidth;
            float y = (Mathf.Abs(anchoredPosition.y) - halfCanvasResolutionHeight) / halfCanvasResolutionHeight;
            return new Vector2(x, y);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (content)
            {
                Vector2 anchoredPosition = content.GetComponent<RectTransform>().anchoredPosition;
                Vector2 ratio = GetScreenRatio(anchoredPosition);

                // The axis with the larger ratio is snapped and the sign of the position picks the
                // side; in the example the content moves to x = 960 - halfContentSize.x.
                if (ratio.x > ratio.y)
                {
                    if (anchoredPosition.x < 0)
                    {
                        (content.GetComponent<RectTransform>()).anchoredPosition = new Vector2(-halfCanvasResolutionWidth + halfContentSize.x, anchoredPosition.y);
                    }
                    else
                    {
                        (content.GetComponent<RectTransform>()).anchoredPosition = new Vector2(halfCanvasResolutionWidth - halfContentSize.x, anchoredPosition.y);
                    }
                }
                else
                {
                    if (anchoredPosition.y < 0)
                    {
                        (content.GetComponent<RectTransform>()).anchoredPosition = new Vector2(anchoredPosition.x, -halfCanvasResolutionHeight + halfContentSize.y);
                    }
                    else
                    {
                        (content.GetComponent<RectTransform>()).anchoredPosition = new Vector2(anchoredPosition.x, halfCanvasResolutionHeight - halfContentSize.y);
                    }
                }
            }
        }
    }
}
