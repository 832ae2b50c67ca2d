/*
 * Debug button that switches the game to one fixed quality level. It is disabled while that level
 * is already active. A click hides the debug panel and asks for confirmation; Yes applies the
 * level and No shows the panel again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.DebugUI
{
    public class DebugQualitySettingButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject debugPanel;

        [SerializeField]
        private GraphicSettings qualityLevel;

        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClicked);
        }

        void OnEnable()
        {
            // Checked in OnEnable, so the state refreshes each time this button is enabled again,
            // for example when its panel reopens.
            button.interactable = (Singleton<QualitySettingsManager>.Instance.Settings != qualityLevel);
        }

        private void OnClicked()
        {
            debugPanel.SetActive(false);
           var message = string.Format("This will set quality level to \"{0}\" and restart the game", qualityLevel.ToString().ToUpper());
            HopeDialogHelper.ShowConfirmation("Apply Setting", message, (bool confirmed) => {if (confirmed) {
                       ApplyQualityLevel();
                    }
                    else
                    {
                        debugPanel.SetActive(true);
                    }
            });
        }

        private void ApplyQualityLevel()
        {
            Singleton<QualitySettingsManager>.Instance.ApplySettings(qualityLevel);
        }
    }
}
