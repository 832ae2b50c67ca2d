using System;
using UnityEngine;

namespace TaltaTix.Localization
{
    /// <summary>
    /// The look of a text style group in one language.
    /// </summary>
    [Serializable]
    public class LocalizedTextStyleGroupData
    {
        [SerializeField]
        string languageID;
        [SerializeField]
        Font font;
        [SerializeField]
        int fontSize;

        public string GetLanguageID()
        {
            return languageID;
        }

        public Font GetFont()
        {
            return font;
        }

        public int GetFontSize()
        {
            return fontSize;
        }
    }
}
