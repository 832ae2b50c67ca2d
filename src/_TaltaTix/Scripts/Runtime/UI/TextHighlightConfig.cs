/*
 * A ScriptableObject asset that holds two hex color codes, one for positive highlight text and one
 * for negative. The properties return the raw codes, and GetPositiveColor and GetNegativeColor
 * parse them into Colors.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI
{
    [CreateAssetMenu(menuName = "HOPE/HighlightTextColor")]
    public class TextHighlightConfig : ScriptableObject
    {
        /// <summary>
        /// Store the hex digits without '#', because the color getters add the prefix themselves.
        /// </summary>
        [SerializeField] private string positiveHighlightTextColorCode;
        [SerializeField] private string negativeHighlightTextColorCode;

        public string PositiveHighlightTextColorCode
        {
            get
            {
                return positiveHighlightTextColorCode;
            }
        }
        
        public string NegativeHighlightTextColorCode
        {
            get
            {
                return negativeHighlightTextColorCode;
            }
        }

        public Color GetPositiveColor()
        {
            Color color = Color.white;
            // For example, a stored "00FF00" is parsed as "#00FF00", which is green. Debug.Assert
            // reports a code that does not parse.
            bool success = ColorUtility.TryParseHtmlString("#" + positiveHighlightTextColorCode, out color);
            Debug.Assert(success, "Cannot parse this color code to Color: " + positiveHighlightTextColorCode);
            return color;
        }
        
         public Color GetNegativeColor()
        {
            Color color = Color.white;
            // Parsed the same way as the positive code.
            bool success = ColorUtility.TryParseHtmlString("#" + negativeHighlightTextColorCode, out color);
            Debug.Assert(success, "Cannot parse this color code to Color: " + negativeHighlightTextColorCode);
            return color;
        }
    }
}
