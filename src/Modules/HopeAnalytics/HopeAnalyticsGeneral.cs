/*
 * Logs general game and device analytics events and turns asset bundle download progress into
 * start, progress and completed events. The constructor subscribes to two TAAssetBundleManager
 * events, and CleanUp removes both handlers when the manager still has an instance. All events
 * with parameters reuse the single tempParams dictionary, cleared and refilled on each call.
 * Progress is reported once per crossed threshold, tracked through
 * nextBundleProgressLogPercentage.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Analytics;
using TaltaTix.AssetBundle;
using TaltaTix.Hope.Analytics.AnalyticsEnum;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Utilities;
using TaltaTix.Utilities;
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Analytics.Modules
{
    public class HopeAnalyticsGeneral : BaseHopeAnalyticsModule
    {
        /// <summary>
        /// Progress thresholds in percent. The float.MaxValue entry is never reached by a real
        /// percentage, so after 75 nothing more is logged until the finish event.
        /// </summary>
        private readonly float[] bundleProgressLogPercentages = {5, 25, 50, 75, float.MaxValue};

        private Dictionary<string, object> tempParams;
        /// <summary>
        /// The next threshold a progress update must reach to be logged. It starts at 5.
        /// </summary>
        private float nextBundleProgressLogPercentage;
        /// <summary>
        /// Set on the first progress callback and never reset. It makes the start event fire once
        /// per instance and keeps the finish handler silent if no progress was ever reported.
        /// </summary>
        private bool bundleDownloadStarted;
        
        public HopeAnalyticsGeneral()
        {
            tempParams = new Dictionary<string, object>();
            nextBundleProgressLogPercentage = bundleProgressLogPercentages[0];
            
            MonoSingleton<TAAssetBundleManager>.Instance.TotalDownloadProgressChanged += OnBundlesTotalProgressChanged;
            MonoSingleton<TAAssetBundleManager>.Instance.AllBundlesDownloadFinished += OnAllBundlesFinished;
        }

        public void CleanUp()
        {
            if (MonoSingleton<TAAssetBundleManager>.HasInstance)
            {
                MonoSingleton<TAAssetBundleManager>.Instance.TotalDownloadProgressChanged -= OnBundlesTotalProgressChanged;
                MonoSingleton<TAAssetBundleManager>.Instance.AllBundlesDownloadFinished -= OnAllBundlesFinished;
            }
        }

        public void LogNewsOpen(NewsData news, bool linkCliked)
        {
            SafeInvoke.Invoke(() =>
            {
                tempParams.Clear();
                tempParams.Add("newsID", news.NewsID);
                tempParams.Add("newsType", news.NewsType);
                tempParams.Add("openNewsLink", linkCliked);

                Singleton<AnalyticsManager>.Instance.LogEvent("newsOpened", tempParams);
            });
        }
        
        public void LogLeavingMainMenu(float minFPS, float averageFPS, float maxFPS)
        {
            SafeInvoke.Invoke(() =>
            {
                tempParams.Clear();
                tempParams.Add("minFPS", minFPS);
                tempParams.Add("averageFPS", averageFPS);
                tempParams.Add("maxFPS", maxFPS);
                tempParams.Add("deviceID", SystemInfo.deviceUniqueIdentifier);
                tempParams.Add("graphicQuality", MonoSingleton<HopeAnalytics>.Instance.GetGraphicQuality());

                Singleton<AnalyticsManager>.Instance.LogEvent("leavingMainMenu", tempParams);
            });
        }

        public void LogCloseGame()
        {
            SafeInvoke.Invoke(() =>
            {
                // With no current player, nothing is logged.
                if (!CurrentPlayer.Exists)
                {
                    return;
                }
                
                tempParams.Clear();
                // A null or empty clan ID is stored as String.Empty, so the value is never null.
                tempParams.Add("ClanID".ToLowerFirstCharacter(),
                    !String.IsNullOrEmpty(CurrentPlayer.Player.Profile.ClanID)
                        ? CurrentPlayer.Player.Profile.ClanID
                        : String.Empty);
                tempParams.Add("softCurrency", CurrentPlayer.Player.Profile.SoftCurrency);
                tempParams.Add("hardCurrency", CurrentPlayer.Player.Profile.HardCurrency);
                tempParams.Add("networkType", NetworkType.GetNetworkType().Value);
                // Unity's batteryLevel runs from 0 to 1, or is -1 when unknown, which is logged
                // here as -100.
                tempParams.Add("batterPercentage", SystemInfo.batteryLevel * 100f);
                tempParams.Add("playerID", CurrentPlayer.Player.Profile.PlayerId);
                tempParams.Add("pvpRank", CurrentPlayer.Profile.GetPVPRank().Rank);
                tempParams.Add("pvpRating", CurrentPlayer.Profile.PVPRating);

                Singleton<AnalyticsManager>.Instance.LogEvent("playerCloseGame", tempParams);
            });
        }

        public void LogCutsceneIntro()
        {
            SafeInvoke.Invoke(() =>
            {
                Singleton<AnalyticsManager>.Instance.LogEvent("cutsceneIntro", null);
            });
        }

        public void LogCutsceneOutro()
        {
            SafeInvoke.Invoke(() =>
            {
                Singleton<AnalyticsManager>.Instance.LogEvent("cutsceneOutro", null);
            });
        }

        public void LogCutsceneEvandria()
        {
            SafeInvoke.Invoke(() =>
            {
                Singleton<AnalyticsManager>.Instance.LogEvent("cutsceneEvandria", null);
            });
        }

        private void OnBundlesTotalProgressChanged(long downloadedBytes, long totalBytes)
        {
            SafeInvoke.Invoke(() =>
            {
                if (!bundleDownloadStarted)
                {
                    LogAssetBundlesStart();
                    bundleDownloadStarted = true;
                }
                
                // One update can jump past several thresholds, but it logs at most once. For
                // example, 30 of 100 bytes gives 30, which passes 5, is logged, and moves the next
                // threshold to 50.
                float percentDownloaded = (downloadedBytes / (float)totalBytes) * 100f;
                if (percentDownloaded >= nextBundleProgressLogPercentage)
                {
                    LogAssetBundlesProgress(percentDownloaded);
                    nextBundleProgressLogPercentage = GetNextBundleProgressLogPercentage(percentDownloaded);
                }
            });
        }

        private void OnAllBundlesFinished()
        {
            SafeInvoke.Invoke(() =>
            {
                if (bundleDownloadStarted)
                {
                    // 100 is logged on finish whatever the last logged value was, e.g. after 75.
                    LogAssetBundlesProgress(100);
                    LogAssetBundlesCompleted();
                }
            });
        }

        private void LogAssetBundlesStart()
        {
            Singleton<AnalyticsManager>.Instance.LogEvent("assetBundleDownloadStart", null);
        }
        
        private void LogAssetBundlesProgress(float percentDownloaded)
        {
            tempParams.Clear();
            tempParams.Add("progress", percentDownloaded);
            Singleton<AnalyticsManager>.Instance.LogEvent("assetBundleDownloadProgress", tempParams);
        }
        
        private void LogAssetBundlesCompleted()
        {
            Singleton<AnalyticsManager>.Instance.LogEvent("assetBundleDownloadCompleted", null);
        }

        /// <summary>
        /// Returns the first threshold strictly above the last logged value, e.g. 30 gives 50 and
        /// 80 gives float.MaxValue. It returns 0 only if no threshold is higher.
        /// </summary>
        private float GetNextBundleProgressLogPercentage(float lastLoggedBundleProgress)
        {
            float nextPercentageToLog = 0;
            
            foreach (float percentage in bundleProgressLogPercentages)
            {
                if (percentage > lastLoggedBundleProgress)
                {
                    nextPercentageToLog = percentage;
                    break;
                }
            }

            return nextPercentageToLog;
        }
    }
}
