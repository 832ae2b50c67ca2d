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
    }
}
