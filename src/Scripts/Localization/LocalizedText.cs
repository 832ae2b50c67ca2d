using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Localization
{
    /// <summary>
    /// A UI text that takes the font and size of a localized text style group in the current language.
    /// </summary>
    public class LocalizedText : Text
    {
        public void SetStyleByGroupName(string groupName)
        {
            var styleData = Singleton<LocalizationManager>.Instance.GetStyleGroupData(groupName);
            if (styleData == null)
            {
                return;
            }

            if (styleData.GetFont() != null)
            {
                font = styleData.GetFont();
            }
            if (styleData.GetFontSize() > 0)
            {
                fontSize = styleData.GetFontSize();
            }
        }
    }
}
