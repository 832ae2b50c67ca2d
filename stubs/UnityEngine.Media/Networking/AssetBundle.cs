// Stand-in for Unity's AssetBundle and AssetBundleRequest: headless. A bundle's bytes are read as text, one asset
// path a line (paths ending in .unity are scenes); loading an asset gives a blank placeholder of the type its
// extension names (a prefab is a blank prefab GameObject, an image a blank Texture2D, a sound a silent AudioClip
// ...), the same object each time until the bundle is unloaded. A bundle whose first line is "AssetBundleManifest"
// is a manifest bundle: each following line is "<bundle name> [<hash>]", and its asset "AssetBundleManifest" is
// the AssetBundleManifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.Headless;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private const string ManifestAsset = "assetbundlemanifest";
        private readonly List<string> assetNames = new List<string>();
        private readonly List<string> scenePaths = new List<string>();
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private AssetBundleManifest manifest;
        private bool unloaded;

        private AssetBundle()
        {
        }

        internal static AssetBundle FromBytes(string bundleName, byte[] data)
        {
            AssetBundle bundle = new AssetBundle { name = bundleName };
            string[] lines = Encoding.UTF8.GetString(data).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            if (lines.Length > 0 && lines[0].ToLowerInvariant() == ManifestAsset)
            {
                bundle.manifest = new AssetBundleManifest(lines.Skip(1));
                bundle.assetNames.Add(ManifestAsset);
                return bundle;
            }
            foreach (string line in lines)
            {
                string path = line.ToLowerInvariant();
                (path.EndsWith(".unity", StringComparison.Ordinal) ? bundle.scenePaths : bundle.assetNames).Add(path);
            }
            return bundle;
        }

        public string[] GetAllAssetNames()
        {
            return unloaded ? new string[0] : assetNames.ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return unloaded ? new string[0] : scenePaths.ToArray();
        }

        public bool Contains(string name)
        {
            return Find(name) != null;
        }

        public Object LoadAsset(string name)
        {
            string path = Find(name);
            if (path == null)
            {
                return null;
            }
            if (!loaded.TryGetValue(path, out Object asset) || asset == null)
            {
                asset = path == ManifestAsset ? manifest : CreatePlaceholder(path);
                loaded[path] = asset;
            }
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            // The asset is loaded right away, so the request is already complete when it is
            // returned; Unity's request finishes over later frames.
            return new AssetBundleRequest(LoadAsset(name));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    if (asset != null)
                    {
                        DestroyImmediate(asset);
                    }
                }
            }
            loaded.Clear();
            unloaded = true;
        }

        private string Find(string name)
        {
            if (unloaded || string.IsNullOrEmpty(name))
            {
                return null;
            }
            string key = name.ToLowerInvariant();
            return assetNames.FirstOrDefault(p => p == key)
                ?? assetNames.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == key || Path.GetFileName(p) == key);
        }

        private static Object CreatePlaceholder(string path)
        {
            string assetName = Path.GetFileNameWithoutExtension(path);
            Type type;
            switch (Path.GetExtension(path))
            {
                case ".prefab":
                case ".fbx":
                    GameObject prefab = Engine.CreatePrefab<Transform>().gameObject;
                    prefab.name = assetName;
                    return prefab;
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".tga":
                case ".psd":
                    type = typeof(Texture2D);
                    break;
                case ".mat":
                    type = typeof(Material);
                    break;
                case ".wav":
                case ".mp3":
                case ".ogg":
                    type = typeof(AudioClip);
                    break;
                case ".anim":
                    type = typeof(AnimationClip);
                    break;
                case ".controller":
                    type = typeof(RuntimeAnimatorController);
                    break;
                default:
                    type = typeof(Object);
                    break;
            }
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = assetName;
            return asset;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private static readonly MethodInfo CompleteOperation = typeof(AsyncOperation).GetMethod("Complete", BindingFlags.Instance | BindingFlags.NonPublic);

        internal AssetBundleRequest(Object loadedAsset)
        {
            asset = loadedAsset;
            allAssets = loadedAsset == null ? new Object[0] : new[] { loadedAsset };
            CompleteOperation.Invoke(this, null);
        }

        public Object asset { get; }

        public Object[] allAssets { get; }
    }
}
