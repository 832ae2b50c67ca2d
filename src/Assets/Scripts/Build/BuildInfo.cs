/*
 * Reads build metadata, a flat JSON object of string keys and values, from a TextAsset under
 * Resources. It caches the result in a static dictionary on first use. The public getters return
 * the build number or the commit hash, or an empty string when the asset or the key is missing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Build
{
    public class BuildInfo
    {
        private const string buildInfoPath = "BuildInfo/BuildInfo";
        private static Dictionary<string, string> buildInfoData = null;
        private static string buildNumberKey = "buildNumber";
        private static string commitHashKey = "commitHash";

        public static string GetBuildNumber()
        {
            return GetBuildInfoValue(buildNumberKey);
        }

        private static string GetBuildInfoValue(string key, string defaultValue = "")
        {
            ParseBuildInfo();

            if (buildInfoData != null)
            {
                string value;
                if (buildInfoData.TryGetValue(key, out value))
                    return value;
            }

            return defaultValue;
        }

        private static void ParseBuildInfo()
        {
            // Loaded once. If loading or parsing throws, the error is logged and buildInfoData
            // stays null, so the next call tries again.
            if (buildInfoData == null)
            {
                try
                {
                    TextAsset asset = (TextAsset)(Resources.Load(buildInfoPath, typeof(TextAsset)));
                    buildInfoData = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
                    Debug.Assert(buildInfoData.ContainsKey(buildNumberKey), "Build number not in dictionary");
                    Debug.Assert(buildInfoData.ContainsKey(commitHashKey), "Commit hash not in dictionary");
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Error parsing build info: {0}", e);
                }
            }
        }

        public static string GetCommitHash()
        {
            return GetBuildInfoValue(commitHashKey);
        }
    }
}
