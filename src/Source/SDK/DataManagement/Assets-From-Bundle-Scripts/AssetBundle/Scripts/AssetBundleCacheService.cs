/*
 * Tracks assets loaded from asset bundles with reference counts. Three maps work together: asset
 * path to count, object name to asset path, and asset path to loaded object. Callers add a loaded
 * object, then add and remove references, and ClearUnreferences drops objects whose count has
 * fallen to zero. The overloads that take an object find its path through the name map, so two
 * loaded objects with the same name resolve to whichever path was added last.
 */
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Utilities;

namespace TaltaTix.AssetBundle
{
    public class AssetBundleCacheService
    {
        /// <summary>
        /// A count can sit at zero until ClearUnreferences removes the entry.
        /// </summary>
        private Dictionary<string, int> assetReferenceCount;
        private Dictionary<string, string> assetNameLookup;
        private Dictionary<string, Object> assetObjectLookup;

        public AssetBundleCacheService()
        {
            assetReferenceCount = new Dictionary<string, int>();
            assetNameLookup = new Dictionary<string, string>();
            assetObjectLookup = new Dictionary<string, Object>();
        }

        public bool IsBundleCached(string assetBundleName)
        {
            // Unity's Caching must be ready before IsVersionCached can be asked.
            Debug.Assert(Caching.ready);

            var downloadUrl = MonoSingleton<TAAssetBundleManager>.Instance.ConstructDownloadUrl(assetBundleName);
            // Cached means the manager's download URL for this bundle is stored with the same hash
            // the manager reports for it.
            var bundleIsCached = Caching.IsVersionCached(downloadUrl, MonoSingleton<TAAssetBundleManager>.Instance.GetAssetBundleHash(assetBundleName));

            return bundleIsCached;
        }

        public IEnumerable<Object> GetUnreferencedAssets()
        {
            // Lazy iterator: adding or removing objects while it is enumerated throws
            // InvalidOperationException. Destroyed objects compare equal to null in Unity and are
            // skipped.
            foreach (var keyValuePair in assetObjectLookup)
            {
                if (!HasReference(keyValuePair.Key) && keyValuePair.Value != null)
                {
                    yield return keyValuePair.Value;
                }
            }
        }

        public IEnumerable<Object> GetReferencedAssets()
        {
            foreach (var keyValuePair in assetObjectLookup)
            {
                if (HasReference(keyValuePair.Key) && keyValuePair.Value != null)
                {
                    yield return keyValuePair.Value;
                }
            }
        }

        public bool HasReference(string assetPath)
        {
            Debug.Assert(!string.IsNullOrEmpty(assetPath));
            // A path counted at zero reports no reference, just like an unknown path.
            return assetReferenceCount.ContainsKey(assetPath) && (assetReferenceCount[assetPath] > 0);
        }

        public bool HasReference(Object assetObject)
        {
            Debug.Assert(assetObject != null);
            // Only checks that an object with this name was loaded, not its reference count.
            return assetNameLookup.ContainsKey(assetObject.name);
        }

        public bool HasAssetObject(string assetPath)
        {
            Debug.Assert(!string.IsNullOrEmpty(assetPath));
            return assetObjectLookup.ContainsKey(assetPath);
        }

        public void RemoveReference(string assetPath)
        {
            Debug.Assert(!string.IsNullOrEmpty(assetPath));
            Debug.Assert(assetReferenceCount.ContainsKey(assetPath));
            Debug.Assert(assetReferenceCount[assetPath] > 0);
            assetReferenceCount[assetPath]--;
        }

        public void RemoveReference(Object assetObject)
        {
            Debug.Assert(assetObject != null);
            Debug.Assert(assetNameLookup.ContainsKey(assetObject.name));

            var assetPath = assetNameLookup[assetObject.name];
            RemoveReference(assetPath);
        }

        public Object GetObject(string assetPath)
        {
            Debug.Assert(assetObjectLookup.ContainsKey(assetPath));

            var assetObject = assetObjectLookup[assetPath];
            Debug.Assert(assetObject != null);

            Debug.Assert(assetNameLookup.ContainsKey(assetObject.name));
            Debug.Assert(assetNameLookup[assetObject.name] == assetPath);

            Debug.Assert(assetReferenceCount.ContainsKey(assetPath));

            return assetObject;
        }


        public void AddReference(string assetPath)
        {
            // Missing entries and zero counts both restart at 0, so the first AddReference yields
            // 1, while a count of 2 becomes 3.
            if (!HasReference(assetPath))
            {
                assetReferenceCount[assetPath] = 0;
            }

            assetReferenceCount[assetPath]++;
        }


        public void AddLoadedObject(string assetPath, Object assetObject)
        {
            Debug.Assert(!assetObjectLookup.ContainsKey(assetPath));
            // This name map is how the object overloads of HasReference and RemoveReference find
            // the path.
            assetNameLookup[assetObject.name] = assetPath;
            assetObjectLookup[assetPath] = assetObject;
        }


        public void ClearUnreferences()
        {
            Debug.Assert(assetReferenceCount != null);
            // Keys are collected first and removed after the loop, because changing a dictionary
            // while enumerating it throws.
            List<string> needRemoving = new List<string>();
            foreach (var refKeyValuePair in assetReferenceCount)
            {
                // Only counts of exactly zero that have a loaded object are dropped. With counts
                // a:0, b:2, c:0 and objects loaded for a and b, only a is removed.
                if (refKeyValuePair.Value == 0 && assetObjectLookup.ContainsKey(refKeyValuePair.Key))
                {
                    assetObjectLookup.Remove(refKeyValuePair.Key);
                    needRemoving.Add(refKeyValuePair.Key);
                }
            }

            foreach (var removeKey in needRemoving)
            {
                assetReferenceCount.Remove(removeKey);
            }
        }

        public void Clear()
        {
            Debug.Assert(assetReferenceCount != null);
            Debug.Assert(assetObjectLookup != null);
            Debug.Assert(assetNameLookup != null);
            // Drops every count and object regardless of outstanding references.
            assetReferenceCount.Clear();
            assetObjectLookup.Clear();
            assetNameLookup.Clear();
        }
    }
}
