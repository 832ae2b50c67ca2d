/*
 * Central singleton for asset bundles: it owns the download service, cache service, size manager
 * and time-estimate helper, and re-raises every download-service event under its own events so
 * other code subscribes in one place. Loaded bundles are stored by name, and asset paths are
 * mapped to full in-bundle paths through setters called from outside. A load resolves the path to
 * a full path and then to the bundle whose Contains matches it. Asynchronous loads run one at a
 * time through the cache service's reference counts, purging unreferenced assets after each fresh
 * load. Init must run before downloading or loading, and after the manifest arrives, cached
 * bundles missing from it are deleted.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Backend;
using TaltaTix.Cache;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TaltaTix.AssetBundle
{
    public class TAAssetBundleManager : MonoSingleton<TAAssetBundleManager>
    {

        #region Asset Bundle Referencing Handling

        #region  Events

        public event Action AllBundlesDownloadFinished;
        public event Action<string> DownloadFailed;
        public event Action<string> DownloadRetrying;
        public event Action<string> BundleDownloadStarted;
        public event Action<string> BundleDownloadFinished;
        public event Action ManifestDownloadFinished;
        /// <summary>
        /// Forwarded from the download service as downloaded and total bytes; the estimate helper
        /// subscribes to it during its Init.
        /// </summary>
        public event Action<long, long> TotalDownloadProgressChanged;
        public event Action<string, long, long> EachBundleDownloadProgressChanged;

        #endregion

        /// <summary>
        /// Shared with the rest of the download flow: the download service receives it in
        /// StartDownloadAssetBundle, and the estimate helper reads its total size to work out the
        /// remaining time.
        /// </summary>
        public readonly AssetSizeManager SizeManager = new AssetSizeManager();
        public readonly AssetDownloadEstimatedTimeHelper DownloadEstimatedTimeHelper = new AssetDownloadEstimatedTimeHelper();

        private AssetBundleDownloadService downloadService;
        private AssetBundleCacheService cacheService;

        /// <summary>
        /// Maps bundle name to loaded bundle and is filled through SetAssetBundleLookup; resolving
        /// a full path to its bundle scans this map.
        /// </summary>
        private Dictionary<string, UnityEngine.AssetBundle> assetBundleLookup;
        private AssetBundleManifest assetBundleManifest;
        /// <summary>
        /// Maps asset path to full in-bundle path; reads lower-case the query, so only keys stored
        /// in lower case can be found.
        /// </summary>
        private Dictionary<string, string> assetFullPathLookup;

        /// <summary>
        /// Set while an asynchronous load runs; other loads wait on it, so asset loads never
        /// overlap.
        /// </summary>
        private bool IsLoadingAsset;
        public bool IsInitialized { get; private set; }
        public bool IsDownloadingBundle { get; private set; }
        public bool AreAllAssetBundlesReady { get; private set; }

        #region    Public  usage

        /// <summary>
        /// Resets the lookups and the manifest, builds the services and wires the handlers; the
        /// estimate helper is initialized after the forwarding is in place so that it can attach to
        /// this manager's TotalDownloadProgressChanged.
        /// </summary>
        public void Init()
        {
            AreAllAssetBundlesReady = false;
            cacheService = new AssetBundleCacheService();
            downloadService = new AssetBundleDownloadService(this);
            assetBundleLookup = new Dictionary<string, UnityEngine.AssetBundle>();
            assetFullPathLookup = new Dictionary<string, string>();
            assetBundleManifest = null;

            Debug.Assert(Authentication.Instance.GameDataService != null);

            //Doing this because sometime game data is null and asset bundles won't be downloaded unless game restart.
            Authentication.Instance.GameDataService.GameDataAvailable += OnGameDataAvailable;
            // Download-service events reach outside listeners only through these forwarding
            // handlers; OnDestroy removes the same set.
            SubscribeToAssetBundleDownloadServiceEvents();
            IsDownloadingBundle = false;
            // The manifest must already be stored through SetAssetBundleManifest when this fires,
            // because validation reads it.
            ManifestDownloadFinished += ValidateDownloadedBundleInfomation;
            // Clearing IsDownloadingBundle also ends the estimate coroutine's loop on its next
            // check.
            AllBundlesDownloadFinished += () =>
            {
                IsDownloadingBundle = false;
                AreAllAssetBundlesReady = true;
                DestroyOnGameRestart = false;
            };
            DownloadEstimatedTimeHelper.Init(this);
            IsInitialized = true;
        }

        /// <summary>
        /// Each handler below re-raises the matching event on this manager, so outside code never
        /// subscribes to the download service directly.
        /// </summary>
        private void SubscribeToAssetBundleDownloadServiceEvents()
        {
            downloadService.ManifestDownloadFinished += OnManifestDownloadFinished;
            downloadService.BundleDownloadStarted += OnBundleDownloadStarted;
            downloadService.BundleDownloadFinished += OnBundleDownloadFinished;
            downloadService.DownloadFailed += OnDownloadFailed;
            downloadService.DownloadRetrying += OnDownloadRetrying;
            downloadService.AllBundlesDownloadFinished += OnAllBundlesDownloadFinished;
            downloadService.EachBundleDownloadProgressChanged += OnEachBundleDownloadProgressChanged;
            downloadService.TotalDownloadProgressChanged += OnTotalDownloadProgressChanged;
        }

        /// <summary>
        /// Mirrors the subscription list; each handler added above must be removed here, or the
        /// service's delegates keep referring to this object.
        /// </summary>
        private void UnsubscribeFromAssetBundleDownloadServiceEvents()
        {
            downloadService.ManifestDownloadFinished -= OnManifestDownloadFinished;
            downloadService.BundleDownloadStarted -= OnBundleDownloadStarted;
            downloadService.BundleDownloadFinished -= OnBundleDownloadFinished;
            downloadService.DownloadFailed -= OnDownloadFailed;
            downloadService.DownloadRetrying -= OnDownloadRetrying;
            downloadService.AllBundlesDownloadFinished -= OnAllBundlesDownloadFinished;
            downloadService.EachBundleDownloadProgressChanged -= OnEachBundleDownloadProgressChanged;
            downloadService.TotalDownloadProgressChanged -= OnTotalDownloadProgressChanged;
        }

        private void OnTotalDownloadProgressChanged(long downloadedBytes, long totalBytes)
        {
            TotalDownloadProgressChanged.InvokeIfNotNull(downloadedBytes, totalBytes);
        }

        private void OnEachBundleDownloadProgressChanged(string bundleName, long downloadedBytes, long totalBytes)
        {
            EachBundleDownloadProgressChanged.InvokeIfNotNull(bundleName, downloadedBytes, totalBytes);
        }

        private void OnBundleDownloadStarted(string bundle)
        {
            BundleDownloadStarted.InvokeIfNotNull(bundle);
        }

        private void OnBundleDownloadFinished(string bundle)
        {
            BundleDownloadFinished.InvokeIfNotNull(bundle);
        }

        private void OnManifestDownloadFinished()
        {
            ManifestDownloadFinished.InvokeIfNotNull();
        }

        private void OnDownloadRetrying(string errorMessage)
        {
            DownloadRetrying.InvokeIfNotNull(errorMessage);
        }

        private void OnDownloadFailed(string errorMessage)
        {
            DownloadFailed.InvokeIfNotNull(errorMessage);
        }

        private void OnAllBundlesDownloadFinished()
        {
            AllBundlesDownloadFinished.InvokeIfNotNull();
        }

        /// <summary>
        /// Keeps the stored list of cached bundle names in step with the manifest. Names come from
        /// the "AssetBundleCached" cache entry as a '/'-separated string. Any name not in the
        /// manifest is deleted from memory and from Unity's cache, and then the manifest's names
        /// are saved back. For example, cached "a/b/c" with a manifest of a, c and d deletes b and
        /// saves a, c and d.
        /// </summary>
        private void ValidateDownloadedBundleInfomation()
        {
            var manifestBundles = new HashSet<string>();

            foreach (var bundleName in assetBundleManifest.GetAllAssetBundles())
            {
                // A duplicate name in the manifest trips the assert; without it the HashSet would
                // quietly keep a single copy.
                Debug.Assert(!manifestBundles.Contains(bundleName)); // NO DUPLICATE ALLOWED!
                manifestBundles.Add(bundleName);
            }

            var cachedAssetbundleNames =
                CacheManager.Instance.Get<TextCacheData>("AssetBundleCached", TimeSpan.FromDays(60)).GetText(string.Empty);
            // An empty or missing record skips deletion, as when nothing has been saved yet, and
            // only the save below takes place.
            if (!string.IsNullOrEmpty(cachedAssetbundleNames))
            {
                var assetbundleNames = cachedAssetbundleNames.Split('/');
                var cachedBundleNameList = new List<string>();
                cachedBundleNameList.AddRange(assetbundleNames);
                if (cachedBundleNameList.Any(name => !manifestBundles.Contains(name)))
                {
                    // Except also drops repeated names, so each stale bundle is deleted once.
                    var removeCandidates = cachedBundleNameList.Except(manifestBundles);
                    foreach (var removeBundleName in removeCandidates)
                    {
                        DeleteAssetBundle(removeBundleName);
                    }
                }
            }

            var updatedBundleNames = string.Join("/", manifestBundles.ToArray());
            CacheManager.Instance.Get<TextCacheData>("AssetBundleCached", TimeSpan.FromDays(60)).SetText(updatedBundleNames).Save();
        }

        /// <summary>
        /// Synchronous load. Returns null when the path has no full-path entry. Otherwise it finds
        /// the bundle that holds the full path and loads from it directly, without touching the
        /// cache service's reference counts.
        /// </summary>
        public T LoadAssetByAssetPath<T>(string assetPath) where T : UnityEngine.Object
        {
            Debug.Assert(!string.IsNullOrEmpty(assetPath), "AssetPath cannot be null or empty");
            if(!HasAssetFullPath(assetPath))
                return null;

            var assetFullPath = GetAssetFullPathFromAssetPath(assetPath);
            var assetBundleName = GetAssetBundleNameFromAssetFullPath(assetFullPath);
            var bundle = GetAssetBundle(assetBundleName);

            Debug.Assert(bundle != null, "Could not find AssetBundle for asset path: " + assetPath);
            T asset = null;
            
            var assetObject = bundle.LoadAsset(assetFullPath);

            // Component types are read from the loaded GameObject, so T may be a script on a
            // prefab's root.
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                var gameObject = assetObject as GameObject;

                Debug.Assert(gameObject != null);

                asset = gameObject.GetComponent<T>();
            }
            else if (typeof(T) == typeof(Sprite) && assetObject.GetType() == typeof(Texture2D))
            {
                // A texture requested as a Sprite is wrapped in a new Sprite that covers the whole
                // texture with a centered pivot; each call creates another Sprite.
                var tex = assetObject as Texture2D;

                asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) as T;
            }
            else
            {
                asset = assetObject as T;
            }

            // DO NOT call Resources.UnloadUnusedAssets here because this will cause scene transition to freeze.

            Debug.Assert(asset != null, "Cannot load asset from bundle: " + bundle.name 
                                                                         + " AssetName: " + assetPath);

            return asset;
        }

        /// <summary>
        /// Load asset by passing full asset name. It will automatically detect the asset bundle in cache dictionary
        /// </summary>
        /// <typeparam name="T">Type of UnityEngine.Object</typeparam>
        /// <param name="assetPath">Asset name ex: sample_screen/cacheview/food_thumbnail/circle.png</param>
        /// <param name="onObjectLoaded">Callback when asset is fully loaded. The type is same your passed typeparam</param>
        public void LoadAssetByAssetPath<T>(string assetPath, Action<T> onObjectLoaded) where T : UnityEngine.Object
        {
            // The full path is resolved before the coroutine starts, so an unknown path asserts
            // here rather than inside the routine.
            var assetFullPath = GetAssetFullPathFromAssetPath(assetPath);
            StartCoroutine(LoadAssetByAssetPathRoutine(assetFullPath, onObjectLoaded));
        }

        /// <summary>
        /// The assetPath parameter already holds the full path produced by the public overload.
        /// </summary>
        private IEnumerator LoadAssetByAssetPathRoutine<T>(string assetPath, Action<T> onObjectLoaded) where T : UnityEngine.Object
        {
            var assetbundle = GetAssetBundleNameFromAssetFullPath(assetPath);
            Debug.Assert(assetbundle != null);

            yield return LoadAssetFromBundle(assetbundle, assetPath, onObjectLoaded);
        }

        /// <summary>
        /// Adds a reference, waits for any running load, and then either hands back the cached
        /// object or loads it asynchronously, caches it and purges assets that no longer have
        /// references. The callback runs inside the coroutine before the purge.
        /// </summary>
        private IEnumerator LoadAssetFromBundle<T>(string assetBundleName, string assetPath, Action<T> onObjectLoaded) 
            where T : UnityEngine.Object
        {
            Debug.Assert(cacheService != null);

            // The reference is counted before waiting on other loads.
            cacheService.AddReference(assetPath);

            while (IsLoadingAsset)
            {
                yield return null;
            }

            IsLoadingAsset = true;

            //Has object is AssetHandlerDict
            if (cacheService.HasAssetObject(assetPath))
            {
                var returnObj = cacheService.GetObject(assetPath);
                Debug.Assert(returnObj != null);

                onObjectLoaded?.Invoke((T)returnObj);
                // The flag must be cleared before leaving early; otherwise every later load would
                // wait forever.
                IsLoadingAsset = false;

                yield break;
            }

            var bundle = GetAssetBundle(assetBundleName);
            Debug.Assert(bundle != null);

            Debug.Assert(bundle.Contains(assetPath), "Something is wrong with assetName");

            var req = bundle.LoadAssetAsync(assetPath);
            yield return req;

            Debug.Assert(req != null);
            Debug.Assert(req.allAssets.Length > 0, $"There is no asset for this bundle name : {assetBundleName}");
            // The as cast yields null when the asset is of another type; in that case nothing is
            // cached and no callback fires.
            var asset = req.asset as T;
            Debug.Assert(asset, "Object is null or cannot be casted!!");

            if (asset != null)
            {
                cacheService.AddLoadedObject(assetPath, asset);
                onObjectLoaded?.Invoke(asset);

                foreach (var objectToUnload in cacheService.GetUnreferencedAssets())
                {
                    // Resources.UnloadAsset cannot unload GameObjects, so they are skipped.
                    if (!(objectToUnload is GameObject)) // Extra precaution
                        Resources.UnloadAsset(objectToUnload);
                }

                // The unreferenced list is read and unloaded first, then cleared, so each purged
                // asset is handled once.
                cacheService.ClearUnreferences();
            }
            
            // Reached on both the success path and the failed-cast path, so the flag is always
            // released here.
            IsLoadingAsset = false;
        }

        /// <summary>
        /// Removing the reference is deferred to the end of the frame; the asset itself is unloaded
        /// only when a later asynchronous load runs its purge.
        /// </summary>
        public void UnloadAsset(UnityEngine.Object obj)
        {
            Debug.Assert(cacheService != null);
            StartCoroutine(UnloadAssetRoutine(obj));
        }

        private IEnumerator UnloadAssetRoutine(UnityEngine.Object obj)
        {
            Debug.Assert(cacheService.HasReference(obj));
            yield return new WaitForEndOfFrame();
            cacheService.RemoveReference(obj);
        }

        /// <summary>
        /// Same deferred release as the object overload, keyed by asset name.
        /// </summary>
        public void UnloadAsset(string assetName)
        {
            Debug.Assert(cacheService != null);
            StartCoroutine(UnloadAssetRoutine(assetName));
        }

        private IEnumerator UnloadAssetRoutine(string assetName)
        {
            Debug.Assert(cacheService.HasReference(assetName));
            yield return new WaitForEndOfFrame();
            cacheService.RemoveReference(assetName);
        }

        #region    Getter Setter

        public bool HasAssetBundle(string assetBundle)
        {
            Debug.Assert(assetBundleLookup != null);
            return assetBundleLookup.ContainsKey(assetBundle);
        }

        /// <summary>
        /// Asserts that the name is present; for a missing name the Dictionary indexer throws
        /// KeyNotFoundException, unlike GetAssetBundleByAssetBundleName, which returns null.
        /// </summary>
        public UnityEngine.AssetBundle GetAssetBundle(string assetBundleName)
        {
            Debug.Assert(assetBundleLookup.ContainsKey(assetBundleName), $"This asset bundle is missing {assetBundleName}");
            var bundle = assetBundleLookup[assetBundleName];
            Debug.Assert(bundle != null);

            return bundle;
        }

        /// <summary>
        /// Keys are exact bundle names; a duplicate name trips the assert, and Dictionary.Add then
        /// throws ArgumentException.
        /// </summary>
        public void SetAssetBundleLookup(string assetBundleName, UnityEngine.AssetBundle asset)
        {
            Debug.Assert(assetBundleLookup != null, "AssetBundleLookup should not be null");
            Debug.Assert(!string.IsNullOrEmpty(assetBundleName), "Asset Bundle name should not be null or empty");
            Debug.Assert(asset != null, $"Downloaded Asset should not be null for this asset: {assetBundleName}");
            Debug.Assert(!assetBundleLookup.ContainsKey(assetBundleName),$"There is existing AssetBundle in Lookup: {assetBundleName}");
            
            assetBundleLookup.Add(assetBundleName, asset);
        }

        /// <summary>
        /// Stored as given, and reads lower-case their query, so callers must pass a lower-case
        /// assetPath for the entry to be found.
        /// </summary>
        public void SetAssetFullPathLookup(string assetPath, string assetFullPath)
        {
            Debug.Assert(assetFullPathLookup != null);
            Debug.Assert(!string.IsNullOrEmpty(assetPath));
            Debug.Assert(!string.IsNullOrEmpty(assetFullPath));
            Debug.Assert(!assetFullPathLookup.ContainsKey(assetPath));

            assetFullPathLookup.Add(assetPath, assetFullPath);
        }

        /// <summary>
        /// Allowed once per Init, because Init sets the field to null and a second call trips the
        /// assert.
        /// </summary>
        public void SetAssetBundleManifest(AssetBundleManifest manifest)
        {
            Debug.Assert(manifest != null);
            Debug.Assert(assetBundleManifest == null);

            assetBundleManifest = manifest;
        }

        public bool HasAssetFullPath(string assetPath)
        {
            Debug.Assert(assetFullPathLookup != null);

            return assetFullPathLookup.ContainsKey(assetPath.ToLower());
        }

        /// <summary>
        /// Linear scan over the loaded bundles that returns the first one whose Contains accepts
        /// the lower-cased path, or null when none holds it; which bundle counts as first follows
        /// Dictionary enumeration order.
        /// </summary>
        public string GetAssetBundleNameFromAssetFullPath(string assetFullPath)
        {
            Debug.Assert(!string.IsNullOrEmpty(assetFullPath), "Asset Path cannot be null");

            foreach (var item in assetBundleLookup)
            {
                if (item.Value != null && item.Value.Contains(assetFullPath.ToLower()))
                {
                    return item.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Lower-cases the query to match the stored keys; a missing key trips the assert, and the
        /// indexer then throws KeyNotFoundException.
        /// </summary>
        public string GetAssetFullPathFromAssetPath(string assetPath)
        {
            Debug.Assert(assetFullPathLookup != null);

            Debug.Assert(assetFullPathLookup.ContainsKey(assetPath.ToLower()), "Cannot find Asset full path for Asset path: " + assetPath);

            return assetFullPathLookup[assetPath.ToLower()];
        }

        public AssetBundleManifest GetAssetBundleManifest()
        {
            Debug.Assert(assetBundleManifest != null);

            return assetBundleManifest;
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Debug.Assert(assetBundleManifest != null);

            return assetBundleManifest.GetAssetBundleHash(assetBundleName);
        }

        /// <summary>
        /// Unloads and forgets a loaded bundle, then clears Unity's cached versions for that name
        /// even if it was never loaded; Unload(false) leaves assets already loaded from the bundle
        /// in memory.
        /// </summary>
        public void DeleteAssetBundle(string bundleName)
        {
            Debug.Assert(!string.IsNullOrEmpty(bundleName));
            Debug.Assert(assetBundleLookup != null);

            var assetBundle = GetAssetBundleByAssetBundleName(bundleName);
            if (assetBundle != null)
            {
                assetBundleLookup[bundleName].Unload(false);
                assetBundleLookup
                    .Remove(bundleName); // This has to be done to remove UnityEngine.AssetBundle instance that gets unloaded to garbage collector
            }

            UnityEngine.Caching.ClearAllCachedVersions(bundleName);
        }

        /// <summary>
        /// Returns null and logs an assertion when the name is unknown; DeleteAssetBundle relies on
        /// that null to skip the unload.
        /// </summary>
        public UnityEngine.AssetBundle GetAssetBundleByAssetBundleName(string assetBundleName)
        {
            //Try to load the object from local cached asset bundle
            if (assetBundleLookup.ContainsKey(assetBundleName))
            {
                return assetBundleLookup[assetBundleName];
            }
            else
            {
                Debug.LogAssertion(
                    $"Cannot find AssetBundle with AssetBundleName in lookup: {assetBundleName}");
                return null;
            }
        }

        #endregion

        #region    Downloader

        /// <summary>
        /// The flag is set before the estimate coroutine starts, because that coroutine loops only
        /// while IsDownloadingBundle is true and would otherwise end at once.
        /// </summary>
        public void StartDownloadAssetBundle()
        {
            IsDownloadingBundle = true;
            Debug.Assert(downloadService != null, "Something is wrong with download service");
            
            downloadService.Init(SizeManager);
            StartEstimateDownloadTime();
        }

        private void StartEstimateDownloadTime()
        {
            StartCoroutine(DownloadEstimatedTimeHelper.DownloadEstimateTime());
        }

        #endregion

        #endregion

        #region Pooling Helper

        /// <summary>
        /// The download service exists only after Init, hence the guard; bundles are unloaded after
        /// the handlers are removed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (downloadService != null) UnsubscribeFromAssetBundleDownloadServiceEvents();
            if (Authentication.Instance.GameDataService != null)
                Authentication.Instance.GameDataService.GameDataAvailable -= OnGameDataAvailable;
            UnloadAllAssetBundles();
        }

        public bool IsBundleCached(string assetBundleName)
        {
            return cacheService.IsBundleCached(assetBundleName);
        }

        /// <summary>
        /// Unload(false) frees bundle data but keeps assets already loaded from it; the lookup
        /// entries stay in place.
        /// </summary>
        public void UnloadAllAssetBundles()
        {
            if (assetBundleLookup != null && assetBundleLookup.Count > 0)
            {
                foreach (var item in assetBundleLookup)
                {
                    if (item.Value != null)
                    {
                        item.Value.Unload(false);
                    }
                }
            }
        }

        #endregion

        #region Url Constructor

        /// <summary>
        /// The manifest uses the same URL template as bundle files, with the manifest name as the
        /// file; a missing AssetBundle section gives a null name.
        /// </summary>
        public string ConstructManifestUrl()
        {
            var bundle = Authentication.Instance.GameDataService.Data.AssetBundle;
            var file = bundle?.ManifestName;

            return ConstructDownloadUrl(file);
        }

        /// <summary>
        /// Fills the placeholders in the game data's URL template: {base_url} with the game
        /// server's asset bundle base, {environment} always with "live", {game_version} with
        /// Application.version, {platform} with the platform string and {bundle_name} with the
        /// file. The template "{base_url}/{environment}/{platform}/{bundle_name}" with base B,
        /// platform P and file F gives "B/live/P/F".
        /// </summary>
        public string ConstructDownloadUrl(string assetFileName)
        {
            var info = Authentication.Instance.GameDataService.Data.AssetBundle;
            var baseUrl = info?.BaseAssetBundleUrl;
            var platformString = AssetBundlePlatform.GetPlatformString();
            var assetBundleBaseUrl = MonoSingleton<BackendService>.Instance.GetConnection(ConnectionType.GameServer)
                .GetAssetBundleBaseURL();

            var replacedUrl = baseUrl.Replace("{base_url}", assetBundleBaseUrl).Replace("{environment}", "live")
                .Replace("{game_version}", Application.version).Replace("{platform}", platformString)
                .Replace("{bundle_name}", assetFileName);
            return replacedUrl;
        }

        /// <summary>
        /// Runs each time game data becomes available, so the size data is read and downloaded
        /// again at that point.
        /// </summary>
        private void OnGameDataAvailable()
        {
            SizeManager.Init();
        }

        #endregion
        #endregion
    }
}
