using UnityEngine;

namespace TaltaTix.Localization
{
    /// <summary>
    /// Rewrites a language's text for display (line breaking, shaping).
    /// </summary>
    public abstract class LocalizedTextPreProcessor : ScriptableObject
    {
        public abstract string PreProcess(string text);
    }
}
