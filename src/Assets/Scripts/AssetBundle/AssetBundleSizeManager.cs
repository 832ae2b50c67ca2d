/*
 * Works out how many bytes still need downloading by comparing a freshly downloaded size list with
 * the one stored locally. Init reads the local file, requests the new list and subscribes to the
 * manager's bundle-finished event. When the list arrives, only bundles that are new or whose hash
 * changed add to TotalAssetBundleSize and get a per-bundle size. Each finished bundle's entry is
 * then copied into the local model and the file is rewritten, so the next comparison treats that
 * bundle as current. The ready and failure callbacks report how the download went.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.IO;
using TaltaTix.Log;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.AssetBundle
{
    public class AssetSizeManager
    {
        public const string AssetSizeJSONFileName = "AssetBundleSize.json";
        /// <summary>
        /// Holds sizes only for bundles counted as needing download; bundles that are up to date
        /// have no entry.
        /// </summary>
        private Dictionary<string, long> assetBundlesTotalSizeLookup = new Dictionary<string, long>();
        public Action BundlesSizeDataReady;
        public Action<string> BundlesSizeDataFailure;
        private AssetBundleSizeModel localBundlesSizeData;
        private AssetBundleSizeModel newBundlesSizeData;

        public long TotalAssetBundleSize { get; private set; }
        public bool IsBundlesSizeDataReady { get; private set; }

        public void Init()
        {
            TotalAssetBundleSize = 0;
            IsBundlesSizeDataReady = false;

            ParseLocalSizeData();

            DownloadNewSizeData();

            SubscribeToUpdateDataEvent();
        }

        /// <summary>
        /// A bundle with no entry reports 1 rather than 0.
        /// </summary>
        public long GetAssetBundleSize(string bundleName)
        {
            if (HasAssetBundleSize(bundleName)) return assetBundlesTotalSizeLookup[bundleName];

            return 1;
        }

        public bool HasAssetBundleSize(string bundleName)
        {
            return assetBundlesTotalSizeLookup.ContainsKey(bundleName);
        }

        /// <summary>
        /// Example: the local list has a with hash h1, and the new list has a with h1 at 100 bytes
        /// and b with h2 at 200 bytes; only b differs, so the total grows by 200 and the lookup
        /// gets b:200. This method only adds to the total, and Init is what resets it.
        /// </summary>
        private void SetupAssetBundlesSize()
        {
            Debug.Assert(localBundlesSizeData != null, "Local asset bundle size data model must not be null");
            Debug.Assert(newBundlesSizeData != null, "New asset bundle size data model must not be null");
            foreach (var newData in newBundlesSizeData.AssetInfoDict)
            {
                var localData = localBundlesSizeData == null
                    ? null
                    : localBundlesSizeData.GetAssetInfoByName(newData.Key);

                if (localData == null || localData.AssetHash != newData.Value.AssetHash)
                {
                    TotalAssetBundleSize += newData.Value.AssetSize;
                    Debug.Assert(!assetBundlesTotalSizeLookup.ContainsKey(newData.Key), "Should not have bundle with the same bundle name");
                    assetBundlesTotalSizeLookup[newData.Key] = newData.Value.AssetSize;
                }
            }
        }

        private void DownloadNewSizeData()
        {
            var url = TAAssetBundleManager.Instance.ConstructDownloadUrl(AssetSizeJSONFileName);
            Debug.Assert(!string.IsNullOrEmpty(url), "asset size data url should not be null or empty.");
            // On failure, the message includes the status code and raw body when a response
            // exists, or notes a null response.
            Singleton<FileDownloadService>.Instance.Download(url, delegate(bool isSuccess, DownloadRequestResponse response)
            {
                if (!isSuccess)
                {
                    var errorMsg = $"Failed to download {AssetSizeJSONFileName} : ";
                    if (response != null)
                        errorMsg += $"Error Code: {response.StatusCode}\nRaw data : {response.Raw}";
                    else errorMsg += "Null response";
                    ValriVex.LogError(LogChannel.AssetBundle, errorMsg);
                    
                    BundlesSizeDataFailure.InvokeIfNotNull(errorMsg);
                    return;
                }

                try
                {
                    // A parse failure reports the exception message and leaves
                    // IsBundlesSizeDataReady false.
                    newBundlesSizeData = JsonConvert.DeserializeObject<AssetBundleSizeModel>(response.Raw);
                }
                catch (Exception e)
                {
                    BundlesSizeDataFailure.InvokeIfNotNull(e.Message);
                    return;
                }

                SetupAssetBundlesSize();

                // Sizes are set up before the ready flag and the event, so listeners see the final
                // total.
                IsBundlesSizeDataReady = true;
                BundlesSizeDataReady.InvokeIfNotNull();
            });
        }

        /// <summary>
        /// If the file is missing or empty, or parsing leaves the model null, an empty model is
        /// used, so every bundle in the new list counts as needing download.
        /// </summary>
        private void ParseLocalSizeData()
        {
            if (FileWrapper.IsExist(AssetSizeJSONFileName))
            {
                var localSizeDataStr = FileWrapper.LoadAsString(AssetSizeJSONFileName);
                Debug.Assert(!string.IsNullOrEmpty(localSizeDataStr), "Local size data string should not be null if file exist");
                if (!string.IsNullOrEmpty(localSizeDataStr))
                    SafeInvoke.Invoke(() => { localBundlesSizeData = JsonConvert.DeserializeObject<AssetBundleSizeModel>(localSizeDataStr); });
            }

            if (localBundlesSizeData == null)
            {
                localBundlesSizeData = new AssetBundleSizeModel();
            }
        }

        /// <summary>
        /// The new list must have arrived before any bundle finishes, because the finished bundle's
        /// entry is read from it; the whole local model is then serialized and saved.
        /// </summary>
        private void UpdateLocalAssetBundleData(string downloadedAssetBundle)
        {
            localBundlesSizeData.SetBundleInfo(downloadedAssetBundle,
                newBundlesSizeData.GetAssetInfoByName(downloadedAssetBundle));
            SafeInvoke.Invoke(() =>
            {
                var saveStr = JsonConvert.SerializeObject(localBundlesSizeData);
                FileWrapper.Save(AssetSizeJSONFileName, saveStr);
            });
        }

        /// <summary>
        /// The handler removes itself once all bundles finish, so later finish events no longer
        /// rewrite the file.
        /// </summary>
        private void SubscribeToUpdateDataEvent()
        {
            TAAssetBundleManager.Instance.BundleDownloadFinished += UpdateLocalAssetBundleData;
            TAAssetBundleManager.Instance.AllBundlesDownloadFinished += UnsubscribeToUpdateDataEvent;
        }

        private void UnsubscribeToUpdateDataEvent()
        {
            TAAssetBundleManager.Instance.BundleDownloadFinished -= UpdateLocalAssetBundleData;
            TAAssetBundleManager.Instance.AllBundlesDownloadFinished -= UnsubscribeToUpdateDataEvent;
        }
    }
}
