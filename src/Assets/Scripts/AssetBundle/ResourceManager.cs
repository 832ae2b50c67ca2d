using TaltaTix.AssetBundle;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.ResourceMamanagement
{
    /// <summary>
    /// Loads game assets by path: from the downloaded asset bundles when they hold the path, otherwise from
    /// the built-in Resources (where missing art comes as a blank asset).
    /// </summary>
    public class ResourceManager : Singleton<ResourceManager>
    {
        public void Init()
        {
            MonoSingleton<TAAssetBundleManager>.Instance.Init();
        }

        public T LoadAsset<T>(string path) where T : Object
        {
            T asset = LoadFromAssetBundle<T>(path);
            if (asset == null)
            {
                asset = Resources.Load<T>(path);
            }

            Debug.Assert(asset != null, string.Format("Asset not found: {0}", path));
            return asset;
        }

        private static T LoadFromAssetBundle<T>(string path) where T : Object
        {
            if (!MonoSingleton<TAAssetBundleManager>.HasInstance)
            {
                return null;
            }

            var bundleManager = MonoSingleton<TAAssetBundleManager>.Instance;
            if (!bundleManager.IsInitialized || !bundleManager.HasAssetFullPath(path))
            {
                return null;
            }
            return bundleManager.LoadAssetByAssetPath<T>(path);
        }
    }
}
