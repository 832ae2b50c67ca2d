/*
 * Builds the text table of a language from its cache file laid over the preloaded texts, then asks
 * the server for a newer set. Init must run before anything else, since every method reads config.
 * SetLanguage and OnLocalizationReceived both rebuild the table through SetTexts, and the cached
 * version is kept in PlayerPrefs under the cache file's path. Lookups go through
 * GetLocalizedString, which may run a per-language preprocessor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.IO;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Localization
{
    /// <summary>
    /// Holds the texts of the current language: the preloaded ones first, then the ones the game server sends
    /// (get_localization), kept in a cache file per language whose version is sent back as cached_version.
    /// </summary>
    public class LocalizationManager : Singleton<LocalizationManager>
    {
        private const string languageCodePrefKey = "localization_language_code";
        private const string cacheFileFormat = "Localization/{0}";

        public event Action LanguageDataParsed;

        private LocalizationConfig config;
        /// <summary>
        /// Texts shipped with the build; the base that every language's table starts from.
        /// </summary>
        private Dictionary<string, string> preloadedTexts = new Dictionary<string, string>();
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public string CurrentLanguageCode { get; private set; }

        public int CacheVersion { get; private set; }

        public void Init(LocalizationConfig config, TextAsset preloadedLocalization)
        {
            this.config = config;

            if (preloadedLocalization != null && !string.IsNullOrEmpty(preloadedLocalization.text))
            {
                preloadedTexts = JsonConvert.DeserializeObject<Dictionary<string, string>>(preloadedLocalization.text);
            }

            string languageCode = PlayerPrefs.GetString(languageCodePrefKey, string.Empty);
            // A stored code that is missing or not supported falls back to the config's default
            // language.
            if (config.GetSupportedLanguageByCode(languageCode) == null)
            {
                languageCode = config.GetDefaultLanguage().GetLanguageCode();
            }

            // Init loads from the cache only; downloading is left to the caller.
            SetLanguage(languageCode);
        }

        public List<LocalizationSupportedLanguage> GetSupportedLanguages()
        {
            return config.GetSupportedLanguages();
        }

        public void ChangeLanguage(string languageCode)
        {
            Debug.Assert(config.GetSupportedLanguageByCode(languageCode) != null, string.Format("Unsupported language: {0}", languageCode));

            // Stored before SetLanguage so the next Init picks the same language.
            PlayerPrefs.SetString(languageCodePrefKey, languageCode);
            PlayerPrefs.Save();

            SetLanguage(languageCode);
            // Runs after SetLanguage so the request carries the new code and that language's cache
            // version.
            Download();
        }

        public void Download()
        {
            var param = new GetLocalization.Params
            {
                LanguageCode = CurrentLanguageCode,
                CachedVersion = CacheVersion
            };
            // Copied so the response can be matched to the language it was asked for, even if the
            // language changes before it arrives.
            string requestedLanguageCode = CurrentLanguageCode;

            MonoSingleton<BackendService>.Instance.SendRequest(new GetLocalization(param, response => OnLocalizationReceived(requestedLanguageCode, response)));
        }

        public string GetLocalizedString(string localizationKey, string defaultText = null, bool shouldPreprocess = true)
        {
            string text;
            // A missing key returns defaultText or, without one, the key itself; e.g. an unknown
            // "shop_title" with no default returns "shop_title".
            if (string.IsNullOrEmpty(localizationKey) || !texts.TryGetValue(localizationKey, out text))
            {
                return defaultText ?? localizationKey;
            }

            if (shouldPreprocess)
            {
                // The preprocessor of the current language, if there is one, rewrites the text on
                // every lookup; it is not stored.
                text = PreProcess(text);
            }

            return text;
        }

        public LocalizedTextStyleGroupData GetStyleGroupData(string groupID)
        {
            return config.LocalizedTextStyleGroupData(groupID, GetCurrentLanguageID());
        }

        private void OnLocalizationReceived(string languageCode, Response response)
        {
            // A response for a language that is no longer current is dropped, and
            // LanguageDataParsed is not raised for it.
            if (languageCode != CurrentLanguageCode)
            {
                return;
            }

            var success = response as ResponseSuccess;
            var result = success != null ? success.ModelData as GetLocalizationResult : null;

            // Any failure leaves the current texts and cache untouched.
            if (result == null)
            {
                Debug.LogErrorFormat("Localization download failed, keeping the texts at hand: {0}", response.ExceptionMessage);
            }
            else if (result.HasUpdate && result.LocalizationDictionary != null)
            {
                // The version is stored only together with a dictionary, so the file and the
                // version stay in step; with no update the cache is already current.
                CacheVersion = result.LocalizationVersion;
                FileWrapper.Save(GetCacheFile(languageCode), JsonConvert.SerializeObject(result.LocalizationDictionary));
                PlayerPrefs.SetInt(GetCacheFile(languageCode), CacheVersion);
                PlayerPrefs.Save();
                SetTexts(result.LocalizationDictionary);
            }

            // Raised on success, failure and no update alike.
            if (LanguageDataParsed != null)
            {
                LanguageDataParsed();
            }
        }

        private void SetLanguage(string languageCode)
        {
            CurrentLanguageCode = languageCode;

            string cacheFile = GetCacheFile(languageCode);
            if (FileWrapper.IsExist(cacheFile))
            {
                // A missing PlayerPrefs entry gives version 0.
                CacheVersion = PlayerPrefs.GetInt(cacheFile, 0);
                SetTexts(JsonConvert.DeserializeObject<Dictionary<string, string>>(FileWrapper.LoadAsString(cacheFile)));
            }
            else
            {
                // With no cache only the preloaded texts are used, and version 0 is sent with the
                // next download.
                CacheVersion = 0;
                SetTexts(null);
            }
        }

        private void SetTexts(Dictionary<string, string> languageTexts)
        {
            // A fresh copy keeps the preloaded texts unchanged; downloaded or cached texts then
            // overwrite entries with the same key.
            texts = new Dictionary<string, string>(preloadedTexts);
            if (languageTexts != null)
            {
                foreach (var pair in languageTexts)
                {
                    texts[pair.Key] = pair.Value;
                }
            }
        }

        private string PreProcess(string text)
        {
            // Without preprocess data or a preprocessor for the current language, the text is
            // returned unchanged.
            var preProcessData = config.GetPreProcessDataByLanguageID(GetCurrentLanguageID());
            if (preProcessData == null || preProcessData.GetPreProcessor() == null)
            {
                return text;
            }
            return preProcessData.GetPreProcessor().PreProcess(text);
        }

        private string GetCurrentLanguageID()
        {
            var language = config.GetSupportedLanguageByCode(CurrentLanguageCode);
            // Null when the current code is not among the supported languages.
            return language != null ? language.GetLanguageID() : null;
        }

        private static string GetCacheFile(string languageCode)
        {
            // E.g. code "en" gives "Localization/en", which is used both as the file path and as
            // the PlayerPrefs key of its version.
            return string.Format(cacheFileFormat, languageCode);
        }
    }
}
