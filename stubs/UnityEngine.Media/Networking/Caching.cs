// Stand-in for Unity's Caching: headless. The asset bundle cache is a folder under the persistent data path holding
// <bundle name>/<hash>/__data for each version that WWW.LoadFromCacheOrDownload fetched.
using System;
using System.IO;
using UnityEngine.Headless;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready
        {
            // This is always true here, so there is nothing to wait for. Unity's Caching.ready can
            // be false while its cache is still starting, and code polls it until it turns true.
            get { return true; }
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return File.Exists(PathFor(url, hash));
        }

        public static bool ClearAllCachedVersions(string assetBundleName)
        {
            string folder = Path.Combine(Root, assetBundleName ?? string.Empty);
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static string Root
        {
            get { return Path.Combine(Engine.PersistentDataPath, "UnityCache"); }
        }

        internal static string PathFor(string url, Hash128 hash)
        {
            return Path.Combine(Root, BundleName(url), hash.ToString(), "__data");
        }

        internal static string BundleName(string url)
        {
            string path = url ?? string.Empty;
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri uri))
            {
                path = uri.AbsolutePath;
            }
            else
            {
                int query = path.IndexOfAny(new[] { '?', '#' });
                path = query < 0 ? path : path.Substring(0, query);
            }
            return Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
        }
    }
}
