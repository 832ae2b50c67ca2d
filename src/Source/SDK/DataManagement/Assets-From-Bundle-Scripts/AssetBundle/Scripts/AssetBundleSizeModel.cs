/*
 * Holds per-bundle hash and size records, read from JSON under asset_bundles with each record's
 * asset_hash and asset_size keys. SetBundleInfo adds or overwrites a bundle's record by name, and
 * GetAssetInfoByName returns null for an unknown name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TaltaTix.AssetBundle
{
    public class AssetBundleSizeModel
    {
        [JsonProperty("asset_bundles")]
        public Dictionary<string, AssetBundleSizeInfo> AssetInfoDict { get; private set; }

        public AssetBundleSizeModel()
        {
            // Starts empty, so lookups and writes work before any JSON is loaded.
            this.AssetInfoDict = new Dictionary<string, AssetBundleSizeInfo>();
        }

        public void SetBundleInfo(string bundleName, string hash, long bundleSize)
        {
            AssetInfoDict[bundleName] = new AssetBundleSizeInfo(hash, bundleSize);
        }

        public void SetBundleInfo(string bundleName, AssetBundleSizeInfo bundleSizeInfo)
        {
            AssetInfoDict[bundleName] = bundleSizeInfo;
        }

        public AssetBundleSizeInfo GetAssetInfoByName(string name)
        {
            return AssetInfoDict.ContainsKey(name) ? AssetInfoDict[name] : null;
        }

    }

    public class AssetBundleSizeInfo
    {
        public AssetBundleSizeInfo(string hash, long assetSize)
        {
            this.AssetHash = hash;
            this.AssetSize = assetSize;
        }

        [JsonProperty("asset_hash")]
        public string AssetHash { get; private set; }

        [JsonProperty("asset_size")]
        public long AssetSize { get; private set; }
    }
}
