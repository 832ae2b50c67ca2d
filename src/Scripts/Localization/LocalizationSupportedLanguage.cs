using System;
using UnityEngine;

namespace TaltaTix.Localization
{
    /// <summary>
    /// A language the game offers: its ID in the config (style groups, pre-processors) and its code on the server.
    /// </summary>
    [Serializable]
    public class LocalizationSupportedLanguage
    {
        [SerializeField]
        string languageID;
        [SerializeField]
        string languageCode;

        public string GetLanguageID()
        {
            return languageID;
        }

        public string GetLanguageCode()
        {
            return languageCode;
        }
    }
}
