/*
 * Editor asset that holds the supported languages, text style groups per language, the default
 * language ID and per-language text pre-processing entries. Lookups scan the serialized lists with
 * List.Find, which returns the first match, or null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Localization
{
    [CreateAssetMenu(menuName = "TaltaTix/Localization config")]
    public class LocalizationConfig : ScriptableObject
    {
        [SerializeField]
        List<LocalizationSupportedLanguage> supportedLanguages;
        [SerializeField]
        List<LocalizedTextStyleGroup> localizedTextStyleGroups;
        [SerializeField]
        string defaultLanguageID;
        [SerializeField]
        List<LocalizedTextPreProcessData> localizedTextPreProcessDataList;

        public LocalizationSupportedLanguage GetDefaultLanguage()
        {
            // Returns null if defaultLanguageID names no supported language; the setter does not
            // check that the ID is in the list.
            return supportedLanguages.Find(x => x.GetLanguageID() == defaultLanguageID);
        }
        public void SetDefaultLanguageID(string value)
        {
            defaultLanguageID = value;
        }
        public LocalizationSupportedLanguage GetSupportedLanguageByCode(string languageCode)
        {
            return supportedLanguages.Find(x => x.GetLanguageCode() == languageCode);
        }
        /// <summary>
        /// A null list is replaced by a new empty list stored in the field, so callers can edit the
        /// returned reference to change the config.
        /// </summary>
        public List<LocalizationSupportedLanguage> GetSupportedLanguages()
        {
            if(supportedLanguages == null)
            {
                supportedLanguages = new List<LocalizationSupportedLanguage>();
            }
            return supportedLanguages;
        }
        public void SetSupportedLanguages(List<LocalizationSupportedLanguage> value)
        {
            supportedLanguages = value;
        }
        public List<LocalizedTextStyleGroup> GetLocalizedTextStyleGroups()
        {
            if(localizedTextStyleGroups == null)
            {
                localizedTextStyleGroups = new List<LocalizedTextStyleGroup>();
            }
            return localizedTextStyleGroups;
        }
        public LocalizedTextStyleGroup GetLocalizedTextStyleGroup(string groupID)
        {
            return localizedTextStyleGroups.Find(x => x.GetGroupID() == groupID);
        }
        /// <summary>
        /// Returns null when no group has groupID; otherwise it returns whatever that group gives
        /// for languageId.
        /// </summary>
        public LocalizedTextStyleGroupData LocalizedTextStyleGroupData(string groupID, string languageId)
        {
            var group = GetLocalizedTextStyleGroup(groupID);
            if(group != null)
            {
                return group.GetStyleGroupDataByLanguageId(languageId);
            }
            return null;
        }
        public List<LocalizedTextPreProcessData> GetPreProcessDataList()
        {
            if(localizedTextPreProcessDataList == null)
            {
                localizedTextPreProcessDataList = new List<LocalizedTextPreProcessData>();
            }
            return localizedTextPreProcessDataList;
        }
        public LocalizedTextPreProcessData GetPreProcessDataByLanguageID(string languageID)
        {
            // Goes through GetPreProcessDataList, so an unset list returns null here instead of
            // throwing.
            var data = GetPreProcessDataList().Find(x => x.GetLanguageID() == languageID);
            if(data != null)
            {
                // A found entry without a pre-processor only produces an assert log and is still
                // returned.
                Debug.Assert(data.GetPreProcessor() != null, "Text Pre-Processor is missing");
            }
            return data;
        }
    }
}
