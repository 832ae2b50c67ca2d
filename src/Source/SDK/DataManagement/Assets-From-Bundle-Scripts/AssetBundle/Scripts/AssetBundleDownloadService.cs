/*
 * Downloads the asset-bundle manifest and then every bundle it lists, one at a time, through Unity
 * WWW coroutines started on the TAAssetBundleManager. Init resets state and starts a driver
 * coroutine. The driver waits for Caching, fetches the manifest, then takes the head of the queue,
 * waiting on the shared isDownloading flag between steps. Finished bundles are registered with the
 * manager and removed from the queue; failures record an error that the next pass charges against
 * a retry budget. A separate coroutine reports byte progress, per bundle and overall, through
 * events using sizes from AssetSizeManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Utilities;
using System.IO;
using System;

namespace TaltaTix.AssetBundle
{
    public class AssetBundleDownloadService
    {
        public event System.Action ManifestDownloadFinished;
        public event System.Action<long, long> TotalDownloadProgressChanged;
        public event System.Action<string, long, long> EachBundleDownloadProgressChanged;
        public event System.Action<string> BundleDownloadStarted;
        public event Action<string> BundleDownloadFinished;
        public event System.Action<string> DownloadFailed;
        public event System.Action<string> DownloadRetrying;
        public event System.Action AllBundlesDownloadFinished;

        /// <summary>
        /// Progress events fire only when WWW progress has risen by more than this since the last
        /// report: a rise of 0.0005 is skipped, a rise of 0.0015 is reported.
        /// </summary>
        const float progressionThreshold = 0.001f;
        /// <summary>
        /// Retries allowed after a failure. Each successful bundle restores the full budget.
        /// </summary>
        const int defaultRetryLimit = 10;

        /// <summary>
        /// Set by each download coroutine and cleared when it ends. The driver loop polls it so
        /// only one download runs at a time.
        /// </summary>
        bool isDownloading = false;

        List<string> downloadQueue;
        int totalAssetBundleToDownloadCounts = 0;
        int totalAssetBundleDownloadedCounts = 0;

        long totalDownloadedSize;

        AssetSizeManager sizeManager;

        // World Wide Web downloader, from Unity.
        WWW www;

        TAAssetBundleManager manager;
        AssetBundleManifest assetBundleManifest;

        /// <summary>
        /// Per-bundle byte totals, written by the progress routine.
        /// </summary>
        Dictionary<string, long> assetBundleDownloadedSize;

        public AssetBundleDownloadService(TAAssetBundleManager assetbundleManager)
        {
            manager = assetbundleManager;
        }

        public void Init(AssetSizeManager sizeManager)
        {
            this.sizeManager = sizeManager;
            downloadQueue = new List<string>();
            assetBundleDownloadedSize = new Dictionary<string, long>();
            assetBundleManifest = null;
            isDownloading = false;
            totalDownloadedSize = 0;
            // The driver starts at once, so events should be subscribed before Init.
            DownloadBundleInQueue();
        }

        void DownloadBundleInQueue()
        {
            manager.StartCoroutine(DownloadBundlesInQueueRoutine());
        }

        void AddBundlesToDownloadQueue()
        {
            Debug.Assert(assetBundleManifest != null, "AssetBundleManifest cannot be null when add download queue.");

            // The queue keeps manifest order, and its length becomes the total used for the
            // completed count.
            downloadQueue.AddRange(assetBundleManifest.GetAllAssetBundles());
            totalAssetBundleToDownloadCounts = downloadQueue.Count;
        }

        IEnumerator DownloadBundlesInQueueRoutine()
        {
            string lastErrorMessage = string.Empty;
            int retryCount = defaultRetryLimit;
            // Caching.ready must be true before LoadFromCacheOrDownload and IsVersionCached are
            // used.
            while (!Caching.ready)
            {
                yield return null;
            }
            while (retryCount > 0)
            {
                // An error from the previous pass costs one retry. If every attempt fails, passes
                // begin with counts 10, 9 down to 1, giving the first try plus ten retries, eleven
                // attempts in all, before DownloadFailed.
                if (!string.IsNullOrEmpty(lastErrorMessage))
                {
                    retryCount--;
                    DownloadRetrying?.Invoke(lastErrorMessage);
                    lastErrorMessage = string.Empty;
                }

                if (assetBundleManifest == null)
                {
                    // The coroutine runs synchronously up to its first yield, so isDownloading is
                    // already set before the wait below begins.
                    manager.StartCoroutine(DownloadAssetBundleManifestRoutine((error) =>
                    {
                        OnBundleDownloadFailedHandler(error);
                        lastErrorMessage = error;
                    }));
                }
                else if (downloadQueue.Count > 0)
                {
                    // Always the head of the queue. It is removed only on success, so a failure
                    // retries the same bundle.
                    string assetBundleName = downloadQueue[0];
                    manager.StartCoroutine(
                        DownloadBundle(assetBundleName,
                            (assetBundleGroup) =>
                            {
                                Debug.Assert(downloadQueue.Contains(assetBundleName), "Something is wrong with download queue");
                                downloadQueue.Remove(assetBundleName);
                                // Derived from the queue: 5 bundles with 3 still queued gives 2.
                                totalAssetBundleDownloadedCounts = totalAssetBundleToDownloadCounts - downloadQueue.Count;
                                retryCount = defaultRetryLimit;
                                BundleDownloadFinished?.Invoke(assetBundleName);
                            },
                            (errorMessage) =>
                            {
                                OnBundleDownloadFailedHandler(errorMessage);
                                lastErrorMessage = errorMessage;
                            }
                        ));
                }
                else
                {
                    // An empty queue after the manifest has loaded ends the loop, including a
                    // queue cleared by the no-internet handler.
                    break;
                }

                // Each pass waits for the download it started to finish before acting on the
                // result.
                while (isDownloading)
                {
                    yield return null;
                }
            }

            // Both conditions are needed, because the count can reach 0 on a pass whose final
            // attempt succeeded.
            if (retryCount == 0 && !string.IsNullOrEmpty(lastErrorMessage))
            {
                this.DownloadFailed?.Invoke("Run out of Retry: " + lastErrorMessage);
                yield break;
            }

            Debug.Assert(downloadQueue.Count == 0);
            // A queue cleared after a no-internet failure leaves the downloaded count below the
            // total, so AllBundlesDownloadFinished is not raised.
            if (totalAssetBundleToDownloadCounts == totalAssetBundleDownloadedCounts)
            {
                // Counts are reset so a later run starts from zero.
                totalAssetBundleDownloadedCounts = 0;
                totalAssetBundleToDownloadCounts = 0;
                this.AllBundlesDownloadFinished?.Invoke();
            }
        }

        IEnumerator DownloadBundle(string assetBundleName, System.Action<string> onBundleDownloaded, System.Action<string> onFailure)
        {
            Debug.Assert(!manager.HasAssetBundle(assetBundleName), "This should not be happening");
            Debug.Assert(!isDownloading);

            isDownloading = true;

            var bundleUrl = manager.ConstructDownloadUrl(assetBundleName);
            // Unity returns the cached copy when this URL and manifest hash are cached; otherwise
            // it downloads and caches the bundle.
            www = WWW.LoadFromCacheOrDownload(bundleUrl, assetBundleManifest.GetAssetBundleHash(assetBundleName));

            BundleDownloadStarted.Invoke(assetBundleName);

            // Progress tracking runs alongside this coroutine and reads the shared www field.
            manager.StartCoroutine(UpdateProgressRoutine(assetBundleName));
            yield return www;

            var errorMessage = www.error;
            // A download can report no error yet produce no bundle, and both cases count as
            // failures. A bundle that did load despite an error is unloaded with false, which
            // keeps any objects already loaded from it.
            if (!string.IsNullOrEmpty(errorMessage) || www.assetBundle == null)
            {
                if (www.assetBundle != null)
                {
                    www.assetBundle.Unload(false);
                }
                else
                {
                    errorMessage += "<b>[AssetBundles missing]</b>";
                }

                onFailure?.Invoke($"WWW download error: {errorMessage}| For asset name: {assetBundleName}");
                // isDownloading is cleared last, after the failure callback has recorded the
                // error, so the driver sees that error on its next pass.
                www.Dispose();
                www = null;
                isDownloading = false;
                yield break;
            }

            var allAssetPaths = www.assetBundle.GetAllAssetNames();
            var allScenePaths = www.assetBundle.GetAllScenePaths();
            Debug.Assert(allAssetPaths.Length + allScenePaths.Length > 0);

            for (int i = 0; i < allAssetPaths.Length; i++)
            {
                // The alias is the path without its extension: assets/ui/icon.png becomes
                // assets/ui/icon, joined with the platform's separator. The manager maps it to the
                // full path.
                var assetPathAlias = Path.Combine(Path.GetDirectoryName(allAssetPaths[i]), Path.GetFileNameWithoutExtension(allAssetPaths[i]));
                Debug.Assert(!string.IsNullOrEmpty(assetPathAlias));
                manager.SetAssetFullPathLookup(assetPathAlias, allAssetPaths[i]);
            }

            // The bundle is handed to the manager before the WWW object is disposed.
            manager.SetAssetBundleLookup(assetBundleName, www.assetBundle);

            // Runs the driver's success callback, which dequeues the bundle and restores the retry
            // budget.
            onBundleDownloaded?.Invoke(assetBundleName);

            www.Dispose();
            www = null;
            isDownloading = false;
        }

        IEnumerator DownloadAssetBundleManifestRoutine(System.Action<string> onFailure)
        {
            isDownloading = true;

            string url = manager.ConstructManifestUrl();
            // The manifest is requested with a plain WWW, not through LoadFromCacheOrDownload.
            WWW wwwManifest = new WWW(url);
            yield return wwwManifest;

            if (!string.IsNullOrEmpty(wwwManifest.error))
            {
                if (onFailure != null)
                {
                    onFailure(wwwManifest.error + " | Failed to download manifest");
                }

                wwwManifest.Dispose();
                wwwManifest = null;
                isDownloading = false;
                yield break;
            }

            // The manifest object is loaded as the asset named AssetBundleManifest inside the
            // manifest bundle.
            assetBundleManifest = (AssetBundleManifest)wwwManifest.assetBundle.LoadAsset("AssetBundleManifest");
            Debug.Assert(assetBundleManifest != null, "Asset bundle manifest must not be null.");

            manager.SetAssetBundleManifest(assetBundleManifest);
            // The queue is filled only after the manager has the manifest, and before
            // ManifestDownloadFinished fires.
            AddBundlesToDownloadQueue();

            ManifestDownloadFinished?.Invoke();

            // Unload(false) releases the bundle's data but keeps the loaded manifest object
            // usable.
            wwwManifest.assetBundle.Unload(false);
            wwwManifest.Dispose();
            wwwManifest = null;
            isDownloading = false;
        }

        IEnumerator UpdateProgressRoutine(string assetBundleName)
        {
            // Started right after www is assigned, so null means there is no download to follow.
            if (www == null)
            {
                yield break;
            }

            // Waits one frame before reading progress.
            yield return null;

            var currentDownloadProgress = 0.0f;
            // Bundles without a known size get no progress events at all.
            if (sizeManager.HasAssetBundleSize(assetBundleName))
            {
                var assetSize = sizeManager.GetAssetBundleSize(assetBundleName);
                // Totals are offset by the bytes finished by earlier bundles: 4000 bytes done plus
                // 1500 bytes of this bundle reports 5500 against TotalAssetBundleSize.
                var totalStartSize = totalDownloadedSize;
                assetBundleDownloadedSize[assetBundleName] = 0;
                while (!www.isDone)
                {
                    if (www.progress - currentDownloadProgress > progressionThreshold)
                    {
                        var currentBundleDownloadedSize = (long)www.bytesDownloaded;
                        var totalDownloadedSoFar = totalStartSize + currentBundleDownloadedSize;

                        this.EachBundleDownloadProgressChanged?.Invoke(assetBundleName, currentBundleDownloadedSize, assetSize);
                        this.TotalDownloadProgressChanged?.Invoke(totalDownloadedSoFar, sizeManager.TotalAssetBundleSize);
                        currentDownloadProgress = www.progress;
                    }
                    yield return null;
                    // DownloadBundle sets www to null when it ends, which also ends this loop.
                    if (www == null)
                    {
                        yield break;
                    }
                }

                //On Abort
                if (!string.IsNullOrEmpty(www.error))
                {
                    // On error, the running total keeps its starting value, so the failed bundle's
                    // bytes are not counted.
                    yield break;
                }

                // On completion the known size is added, not the bytes WWW reported, so totals
                // agree with the size table.
                assetBundleDownloadedSize[assetBundleName] = assetSize;
                totalDownloadedSize = totalStartSize + assetSize;
                this.EachBundleDownloadProgressChanged?.Invoke(assetBundleName, assetSize, assetSize);
                this.TotalDownloadProgressChanged?.Invoke(totalDownloadedSize, sizeManager.TotalAssetBundleSize);
            }
        }

        void OnBundleDownloadFailedHandler(string errorMessage)
        {
            // Only loss of connectivity fails at once, by emptying the queue and raising
            // DownloadFailed. Any other error is left to the retry loop.
            var hasNoInternet = Application.internetReachability == NetworkReachability.NotReachable;
            if (hasNoInternet)
            {
                downloadQueue.Clear();
                DownloadFailed?.Invoke(errorMessage);
            }
        }
    }
}
