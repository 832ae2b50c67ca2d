/*
 * Chooses and applies the graphics quality level. Initialize must run first: it stores the
 * requirement asset, uses a saved level if one exists and otherwise auto-detects one, then sets
 * Unity's quality level from the enum's integer value. Changing the level later saves it and
 * restarts the game through GameRestart, and ApplyObjectSettings deactivates objects whose
 * required level is above the current one.
 */
using TaltaTix.Hope.Configs;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.SettingsManagement
{
    public class QualitySettingsManager : Singleton<QualitySettingsManager>
    {
        private QualityRequirementSettings requirementSettings;

        public GraphicSettings Settings { get; private set; }

        public void Initialize(QualityRequirementSettings requirementSettings)
        {
            this.requirementSettings = requirementSettings;
            // A saved preference always wins; detection runs only when nothing is stored.
            this.Settings = SettingsManager.Instance.GetGraphicQualityLevel() ?? GetAutoDetectQualityLevel();

            QualitySettings.SetQualityLevel((int)Settings);
        }

        public void ApplySettings(GraphicSettings settings)
        {
            // Choosing the current level again does nothing, which avoids a needless restart.
            if (Settings != settings)
            {
                Settings = settings;
                QualitySettings.SetQualityLevel((int)Settings);

                SettingsManager.Instance.SetGraphicQualityLevel(Settings);

                TaltaTix.Utilities.GameRestart.RestartGame("Loader", Configs.GameRestart.ExcludedObjectList);
            }
        }

        public void ApplyObjectSettings(GraphicSettings objectSetting, GameObject gameObject)
        {
            // Uses enum order as the comparison; an object is hidden when its level is higher than
            // the current one, and this method never reactivates it.
            if(Settings < objectSetting)
            {
                gameObject.SetActive(false);  
            }
        }

        public GraphicSettings GetAutoDetectQualityLevel()
        {
            // Starts at Low and rises to the highest quality whose requirement passes; for
            // example, passing rows for Medium and High give High. Rows for other platforms never
            // pass.
            GraphicSettings qualityLevelResult = GraphicSettings.Low;

            foreach (QualityRequirement requirement in requirementSettings.Requirements)
            {
                if (requirement.Quality > qualityLevelResult && IsRequirementPassed(requirement))
                {
                    qualityLevelResult = requirement.Quality;
                }
            }

            return qualityLevelResult;
         }

        private bool IsRequirementPassed(QualityRequirement requirement)
        {
            // Every threshold is a minimum and all of them must hold; per the field tooltips,
            // frequency is in MHz and memory in MB.
            return Application.platform == requirement.Platform &&
                   SystemInfo.processorCount >= requirement.ProcessorCount &&
                   SystemInfo.processorFrequency >= requirement.ProcessorFrequency &&
                   SystemInfo.systemMemorySize >= requirement.SystemMemory &&
                   SystemInfo.graphicsMemorySize >= requirement.GraphicMemory;
                
        }
    }
}
