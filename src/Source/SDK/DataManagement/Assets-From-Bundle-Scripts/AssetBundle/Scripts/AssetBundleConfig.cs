/*
 * Deserializes the asset-bundle JSON config: the manifest name and the base URL for bundle
 * downloads, read from the keys named in the JsonProperty attributes.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TaltaTix.AssetBundle
{
    public class AssetBundleConfig
    {
        [JsonProperty("assetbundle_manifest")]
        public string ManifestName { get; private set; }

        [JsonProperty("assetbundle_base_url")]
        public string BaseAssetBundleUrl { get; private set; }
    }
}
