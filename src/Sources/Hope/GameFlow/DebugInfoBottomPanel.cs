/*
 * Debug footer that shows the player ID and a version string, with a button that copies the player
 * ID to the clipboard. The text refreshes on Awake, whenever game data changes, and from Update
 * whenever the player ID differs from the one last shown. OnDestroy removes the game data
 * subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities;
using TaltaTix.Hope.UI.Common;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.Build;
using TaltaTix.Hope.SettingsManagement;

namespace TaltaTix.Hope
{
    public class DebugInfoBottomPanel : MonoBehaviour
    {

        private const string playerIDFormat = "ID {0}";
        /// <summary>
        /// The full form shows the app version, build number, data version and localization cache
        /// version, so 1, 2, 34 and 5 give "Version 1.2-34.5"; the short form drops the last two
        /// when there is no data version.
        /// </summary>
        private const string versionFullFormat = "Version {0}.{1}-{2}.{3}";
        private const string versionShortFormat = "Version {0}.{1}";

        [SerializeField]
        private Text playerIDText;
        [SerializeField]
        private Text versionText;
        [SerializeField]
        private HopeButton playerIDButton;

        private string displayingPlayerID;

        void Awake()
        {
            playerIDButton.ButtonClicked += OnPlayerIDClicked;
            Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameDataChanged += UpdateDebugInfo;
            UpdateDebugInfo();
        }

        void Update()
        {
            // Polling picks up player ID changes that come without a game data change.
            if (displayingPlayerID != Singleton<Authentication>.Instance.PlayerService.PlayerID)
            {
                UpdateDebugInfo();
            }
        }

        void OnDestroy()
        {
            Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameDataChanged -= UpdateDebugInfo;
        }

        private void OnPlayerIDClicked()
        {
            GUIUtility.systemCopyBuffer = Singleton<Authentication>.Instance.PlayerService.PlayerID;
        }

        private void UpdateDebugInfo()
        {
            // Stored before the text is set, so Update stops refreshing once the new ID is shown.
            displayingPlayerID = Singleton<Authentication>.Instance.PlayerService.PlayerID;
            // The null checks let the panel work with either text field left unassigned.
            if (playerIDText != null)
            {
                playerIDText.text = GetPlayerIDText();
            }

            if (versionText != null)
            {
                versionText.text = GetVersionText();
            }
        }


        private string GetVersionText()
        {
            string dataVersion = Singleton<Authentication>.Instance.GameDataService.DataVersion;
            if (string.IsNullOrEmpty(dataVersion))
            {
                return string.Format(versionShortFormat, Application.version, BuildInfo.GetBuildNumber());
            }
            else
            {
                return string.Format(versionFullFormat, Application.version, BuildInfo.GetBuildNumber(), dataVersion, Singleton<LocalizationManager>.Instance.CacheVersion);
            }
        }

        private string GetPlayerIDText()
        {
            if (string.IsNullOrEmpty(Singleton<Authentication>.Instance.PlayerService.PlayerID))
            {
                return string.Empty;
            }

            return string.Format(playerIDFormat, Singleton<Authentication>.Instance.PlayerService.PlayerID);

        }
    }
}
