/*
 * Serializable settings for one backend endpoint, edited through BackendSettings assets;
 * GameRequest reads APIVersion, Compression and Password when serializing.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace TaltaTix.Backend
{
    [Serializable]
    public class Connection
    {
        public float MaxTCPDelayMS = 5000f;
        public float KeepAliveIntervalS = 10f;

        public string Password;

        public ConnectionType Type;

        public string Host;

        public int Port;

        public string APIVersion;

        public bool SSL;

        public SSLCertificate SSLCertificate;

        public string HTTPPrefix;

        public string HTTPPostfix;

        public bool Compression;

        public bool DisplayKeepAliveMessage;

        public string BaseFileStorageURL;

        /// <summary>
        /// The attribute keeps values saved under the old field name assetBundleDir when assets
        /// load.
        /// </summary>
        [FormerlySerializedAs("assetBundleDir")] public string AssetBundleDir;

        public string GetAssetBundleBaseURL()
        {
            // Uri joining replaces the last path segment unless the base ends in a slash, so one
            // is added when it is missing. For example, a base of ".../files" with AssetBundleDir
            // "bundles" gives ".../files/bundles" rather than ".../bundles".
            if (BaseFileStorageURL.EndsWith("/"))
            {
                return new Uri(new Uri(BaseFileStorageURL), AssetBundleDir).ToString();
            }
            else
            {
                return new Uri(new Uri(BaseFileStorageURL + "/"), AssetBundleDir).ToString();
            }
        }
    }
}
