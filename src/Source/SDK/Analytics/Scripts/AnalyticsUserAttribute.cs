/*
 * Carries a user ID and optional string key/value data that providers receive through
 * SetUserAttribute. The data dictionary is created only on first write. The constructor keeps the
 * caller's dictionary instance itself, so later SetCustomData or MergeCustomData calls change that
 * same instance.
 */
using System.Collections.Generic;

namespace TaltaTix.Analytics
{
    public class AnalyticsUserAttribute
    {
        public string UserID { get; private set; }

        /// <summary>
        /// Null until the first write, or when the constructor receives none. Readers must allow
        /// for null.
        /// </summary>
        private Dictionary<string, string> customData;
        ///Set user data for current analytic user
        public void SetCustomData(string key, string value)
        {
            if (customData == null)
            {
                customData = new Dictionary<string, string>();
            }

            // Indexer assignment overwrites any existing value stored under the same exact-case
            // key.
            customData[key] = value;
        }

        ///Merge existing data with passed select custom data parameters.
        public void MergeCustomData(IEnumerable<KeyValuePair<string, string>> customData)
        {
            // A null argument becomes an empty map, so the merge adds nothing but still creates
            // this object's own dictionary.
            if (customData == null)
            {
                customData = new Dictionary<string, string>();
            }

            if (this.customData == null)
            {
                this.customData = new Dictionary<string, string>();
            }

            foreach (var customDataKeyValuePair in customData)
            {
                // Incoming values win over existing ones stored under the same key.
                this.customData[customDataKeyValuePair.Key] = customDataKeyValuePair.Value;
            }
        }

        /// Retrieve data from specific key ignoring case. Return null if nothing was found.
        public string GetCustomDataIgnoreCase(string key)
        {
            // Both sides are lowered with the invariant culture, so "Level" matches a stored
            // "LEVEL", and a null key throws here. If several stored keys differ only in case, the
            // first one met in enumeration order is returned.
            var lowerCaseKey = key.ToLowerInvariant();
            string result = null;

            if (customData != null)
            {
                foreach (var customDataKeyValuePair in customData)
                {
                    if (customDataKeyValuePair.Key.ToLowerInvariant() == lowerCaseKey)
                    {
                        result = customDataKeyValuePair.Value;
                        break;
                    }
                }
            }

            return result;
        }

        public AnalyticsUserAttribute(string userID, Dictionary<string, string> customData = null)
        {
            UserID = userID;
            this.customData = customData;
        }
    }
}
