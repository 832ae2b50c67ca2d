// Stand-in for Unity's AssetBundleManifest: headless, the bundle names and version hashes that a manifest bundle
// lists (see AssetBundle).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, Hash128> bundles = new Dictionary<string, Hash128>();

        internal AssetBundleManifest(IEnumerable<string> lines)
        {
            name = "AssetBundleManifest";
            foreach (string line in lines)
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                bundles[parts[0]] = parts.Length > 1 && parts[1].Length <= 32 && parts[1].All(Uri.IsHexDigit) ? Hash128.Parse(parts[1]) : default(Hash128);
            }
        }

        public string[] GetAllAssetBundles()
        {
            return bundles.Keys.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return assetBundleName != null && bundles.TryGetValue(assetBundleName, out Hash128 hash) ? hash : default(Hash128);
        }
    }
}
