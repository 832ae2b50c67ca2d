using System;
using UnityEngine;

namespace TaltaTix.Localization
{
    /// <summary>
    /// The text pre-processor that one language's texts go through before display.
    /// </summary>
    [Serializable]
    public class LocalizedTextPreProcessData
    {
        [SerializeField]
        string languageID;
        [SerializeField]
        LocalizedTextPreProcessor preProcessor;

        public string GetLanguageID()
        {
            return languageID;
        }

        public LocalizedTextPreProcessor GetPreProcessor()
        {
            return preProcessor;
        }
    }
}
