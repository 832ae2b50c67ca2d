using UnityEngine;

namespace TaltaTix.Utilities
{
    public static class RectTransformExtension
    {
        /// <summary>Makes the rect fill its parent: anchors at the parent's corners, no offsets.</summary>
        public static void SetStretchToParent(this RectTransform rectTransform)
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }

        /// <summary>Anchors the rect at its parent's centre, keeping its size, and places it there.</summary>
        public static void CenterAnchors(this RectTransform rectTransform)
        {
            var size = rectTransform.rect.size;
            var center = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMin = center;
            rectTransform.anchorMax = center;
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = size;
        }
    }
}
