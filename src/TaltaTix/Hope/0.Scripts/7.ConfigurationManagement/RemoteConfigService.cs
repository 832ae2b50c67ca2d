/*
 * Models for the remote configuration handled by RemoteConfigService: maintenance status with
 * per-language text, plus game, chat and Photon server settings. IsValid lets callers reject a
 * config that lacks any of the three server entries. Maintenance text is looked up by the current
 * language code and falls back to a fixed key resolved through Get when no text for that language
 * exists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.RemoteConfigs
{
    public class MaintenanceInfo
    {
        [JsonProperty("is_maintenance")]
        public bool IsMaintenance { get; private set; }

        /// <summary>
        /// Private, but filled from JSON through JsonProperty; keys are language codes matched in
        /// lower case.
        /// </summary>
        [JsonProperty("titles")]
        private Dictionary<string, string> titles;

        [JsonProperty("messages")]
        private Dictionary<string, string> messages;

        public string GetTitle()
        {
            return GetLocalizedText(titles, "common/maintenance-title");
        }

        public string GetMessage()
        {
            return GetLocalizedText(messages, "common/maintenance-mesage");
        }

        private string GetLocalizedText(Dictionary<string, string> textDicts, string defaultLocalizationKey)
        {
            // Lower-cased so that a code such as "EN" matches a key "en"; keys stored in another
            // case never match.
            string currentLanguage = Singleton<LocalizationManager>.Instance.CurrentLanguageCode.ToLowerInvariant();
            string text = null;
            // A null dictionary or a missing or empty entry leaves text empty, which triggers the
            // fallback.
            textDicts?.TryGetValue(currentLanguage, out text);

            if (string.IsNullOrEmpty(text))
                text = defaultLocalizationKey.Get();

            return text;
        }
    }

    public class RemoteConfig
    {
        [JsonProperty("maintenance")]
        public MaintenanceInfo Maintenance { get; private set; }

        [JsonProperty("game_server")]
        public Connection GameServer { get; private set; }

        [JsonProperty("chat_server")]
        public Connection ChatServer { get; private set; }

        [JsonProperty("photon_server")]
        public PhotonSettings PhotonServer { get; private set; }

        public bool IsValid()
        {
            // Maintenance is not needed for a config to count as valid.
            return GameServer != null && ChatServer != null && PhotonServer != null;
        }
    }

    public class RemoteConfigService : BaseRemoteConfigService<RemoteConfig>
    {

    }
}
