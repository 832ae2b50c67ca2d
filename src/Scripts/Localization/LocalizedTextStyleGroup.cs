using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Localization
{
    /// <summary>
    /// A named text style (header, button...) with its look in each language.
    /// </summary>
    [Serializable]
    public class LocalizedTextStyleGroup
    {
        [SerializeField]
        string groupID;
        [SerializeField]
        List<LocalizedTextStyleGroupData> styleGroupDataList;

        public string GetGroupID()
        {
            return groupID;
        }

        public LocalizedTextStyleGroupData GetStyleGroupDataByLanguageId(string languageId)
        {
            return styleGroupDataList.Find(x => x.GetLanguageID() == languageId);
        }
    }
}
