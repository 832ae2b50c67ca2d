/*
 * Sizes one or two bar RectTransforms horizontally in proportion to a value within a range, and
 * moves an optional effect to the bar tip. SetRangeValues has to run before either SetValue call
 * so the range width used as divisor is set.
 */
using UnityEngine;
using TaltaTix.UI;

namespace TaltaTix.Hope.UI.Common
{
    [ExecuteInEditMode]
    /// <summary>
    /// Use 0~1f as a converted value for progress bar.
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField]
        RectTransform barStatic = null;

        [SerializeField]
        RectTransform bar = null;

        [SerializeField]
        RectTransform vfx = null;

        [SerializeField]
        RectTransform barTip = null;

        [SerializeField]
        float width = 0;

        float valueMin;
        float valueMax;
        float valueMaxAdjusted;

        #region Public
        public void SetRangeValues(float min, float max)
        {
            valueMin = min;
            valueMax = max;
            valueMaxAdjusted = max - min;
        }

        public void SetValue(float value)
        {
            SetValue(bar, value);
        }

        public void SetValueForStaticBar(float value)
        {
            if (barStatic != null)
                SetValue(barStatic, value);
        }
        #endregion

        #region Private
        void SetValue(RectTransform target, float value)
        {
            var progress = value - valueMin;
            var valueNormal = progress / valueMaxAdjusted;
            // For range 10 to 110, value 60 and width 300 the bar becomes 0.5 × 300 = 150; values
            // above the range are capped at width.
            var newWidth = Mathf.Min(width, width * valueNormal);
            target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);

            if (vfx == null || barTip == null) return;

            // The effect is shown only while the tip sits right of its parent's origin, and then
            // follows the tip's world position.
            var isActive = barTip.transform.localPosition.x > 0;
            vfx.gameObject.SetActive(isActive);
            if (isActive)
                vfx.transform.position = barTip.transform.position;
        }
        #endregion
    }
}
