/*
 * Reads and writes user settings in PlayerPrefs under fixed keys: background choice, two volumes
 * and graphics quality. Setters call PlayerPrefs.Save at once, and getters fall back to defaults,
 * with both volumes defaulting to 1.
 */
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.SettingsManagement
{
    public class SettingsManager : Singleton<SettingsManager>
    {
        private const string backgroundKey           = "background";
        private const string backgroundVolumeKey     = "background_volume";
        private const string effectVolumeKey         = "effect_volume";
        private const string graphicQualityLevelKey  = "graphic_quality";

        private const float defaultVolume            = 1f;

        public string GetBackground(string defaultValue = "")
        {
            return PlayerPrefs.GetString(backgroundKey, defaultValue);
        }

        public void SetBackground(string background)
        {
            PlayerPrefs.SetString(backgroundKey, background);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns null instead of a default when the key was never set, so QualitySettingsManager
        /// can tell "never chosen" apart from a stored level and auto-detect.
        /// </summary>
        public GraphicSettings? GetGraphicQualityLevel()
        {
            if (!PlayerPrefs.HasKey(graphicQualityLevelKey))
            {
                return null;
            }

            int level = PlayerPrefs.GetInt(graphicQualityLevelKey);

            // Stored values outside 0 to 3 are clamped before the cast; for example, 7 becomes 3
            // and -1 becomes 0.
            level = Mathf.Clamp(level, 0, 3);
            return (GraphicSettings)level;
        }

        public void SetGraphicQualityLevel(GraphicSettings level)
        {
            PlayerPrefs.SetInt(graphicQualityLevelKey, (int)level);
            PlayerPrefs.Save();
        }

        public float GetBackgroundVolume()
        {
            return PlayerPrefs.GetFloat(backgroundVolumeKey, defaultVolume);
        }

        public float GetEffectVolume()
        {
            return PlayerPrefs.GetFloat(effectVolumeKey, defaultVolume);
        }

        public void SaveVolume(float backgroundVolume, float effectVolume)
        {
            PlayerPrefs.SetFloat(backgroundVolumeKey, backgroundVolume);
            PlayerPrefs.SetFloat(effectVolumeKey, effectVolume);
            PlayerPrefs.Save();
        }
    }
}
