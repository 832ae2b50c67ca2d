/*
 * Presents graphics quality as a set of inspector-configured toggles, each paired with a
 * GraphicSettings value, and switches the others off when one is turned on. Init marks the toggle
 * matching the quality manager's current setting and records it as both the current and the saved
 * selection. Later toggle changes move only the current selection, and QualityChanged compares the
 * two. ConfirmSelectedQuality asks the player, applies the current selection on yes, and raises
 * SelectedQualityConfirmed with the answer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Localization;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Settings
{
    public class ToggleChangeGraphicQuality : MonoBehaviour
    {
        /// <summary>
        /// Pairs one toggle with the quality value it stands for; filled in the inspector.
        /// </summary>
        [Serializable]
        public struct GraphicQualitySetting
        {
            public GraphicSettings GraphicSetting;
            public Toggle Toggle;
        }

        [SerializeField] private GraphicQualitySetting[] graphicQualitySettings;

        private GraphicQualitySetting currentSelectedGraphicQualitySetting;
        private GraphicQualitySetting previousSavedGraphicQualitySetting;

        public event Action<bool> SelectedQualityConfirmed;

        public bool QualityChanged => currentSelectedGraphicQualitySetting.GraphicSetting != previousSavedGraphicQualitySetting.GraphicSetting;

        /// <summary>
        /// Listeners are added only after the matching toggle is turned on, so setting isOn here
        /// raises no OnToggleChanged. If no entry matches the current setting, every toggle stays
        /// off and both selections keep the struct default.
        /// </summary>
        public void Init()
        {
            foreach (var graphicQualitySetting in graphicQualitySettings)
            {
                graphicQualitySetting.Toggle.isOn = false;
                if (graphicQualitySetting.GraphicSetting == QualitySettingsManager.Instance.Settings)
                {
                    graphicQualitySetting.Toggle.isOn = true;
                    currentSelectedGraphicQualitySetting = graphicQualitySetting;
                    previousSavedGraphicQualitySetting = graphicQualitySetting;
                }

                // Each iteration's struct copy is captured, so every listener reports its own
                // entry.
                graphicQualitySetting.Toggle.onValueChanged.AddListener((isOn) => OnToggleChanged(graphicQualitySetting, isOn));
            }
        }

        public void ConfirmSelectedQuality()
        {
            HopeDialogHelper.ShowConfirmation("settings/dialog/quality/title".Get(), "settings/dialog/quality/text".Get(), (result) =>
            {
                if(result)
                {
                    QualitySettingsManager.Instance.ApplySettings(currentSelectedGraphicQualitySetting.GraphicSetting);
                }
                
                SelectedQualityConfirmed?.Invoke(result);
            });
        }
        
        /// <summary>
        /// Turning the current toggle off is undone: setting isOn back to true re-enters this
        /// method with isOn true, which re-selects the same entry, and the outer call then ignores
        /// its false value. The current selection is updated before UpdateToggleState, so the false
        /// notifications it triggers on the previous toggle match nothing and change nothing.
        /// </summary>
        private void OnToggleChanged(GraphicQualitySetting graphicQualitySetting, bool isOn)
        {
            if (currentSelectedGraphicQualitySetting.Toggle == graphicQualitySetting.Toggle)
            {
                //user click the same toggle, force it to be on
                currentSelectedGraphicQualitySetting.Toggle.isOn = true;
            }

            if (isOn)
            {
                currentSelectedGraphicQualitySetting = graphicQualitySetting;
                UpdateToggleState(graphicQualitySetting.Toggle, isOn);
            }
        }

        /// <summary>
        /// Sets the given toggle to isOn and every other toggle to off.
        /// </summary>
        private void UpdateToggleState(Toggle toggle, bool isOn)
        {
            foreach (var graphicSettingToggle in graphicQualitySettings)
            {
                if (graphicSettingToggle.Toggle == toggle)
                {
                    graphicSettingToggle.Toggle.isOn = isOn;
                }
                else
                {
                    graphicSettingToggle.Toggle.isOn = false;
                }
            }
        }
    }
}
