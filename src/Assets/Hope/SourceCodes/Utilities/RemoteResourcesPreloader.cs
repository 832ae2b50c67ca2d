/*
 * Downloads promotion backgrounds and news banners ahead of time through RemoteSpriteService and
 * waits until all finish or a timeout passes. Each URL is queued once, and Total counts the unique
 * URLs. Every finished download raises Downloaded and DownloadFinish whether or not it succeeded.
 * IsLoaded is static, so once set it is shared by all instances.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using TaltaTix.Hope.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Store.Model;
using TaltaTix.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope
{
    public class RemoteResourcesPreloader
    {
        const float defaultTimeout = 10.0f;

        HashSet<string> loadingList = new HashSet<string>();

        /// <summary>
        /// Set before the wait starts, so a second call returns at once even if the earlier
        /// downloads are still running.
        /// </summary>
        public static bool IsLoaded { get; private set; }

        public event Action<bool> DownloadFinish;

        public int Total => loadingList.Count;
        public int Downloaded { get; private set; }
        public bool IsDownloading => Downloaded < Total;

        float startTime;
        float timeoutDuration;
        /// <summary>
        /// Uses unscaled time, so pausing or slowing Time.timeScale does not stretch the timeout.
        /// </summary>
        bool isTimeout => Time.unscaledTime - startTime >= timeoutDuration;

        public IEnumerator PreloadRemoteResources(Action<int> preloadCountCallback, Action finishCallback)
        {
            if(IsLoaded)
            {
                finishCallback?.Invoke();
                yield break;
            }

            Downloaded = 0;
            loadingList.Clear();

            PreloadPromotionShopResources();
            PreloadNewsBannerResources();

            // The count is reported after both sources have queued their URLs, so it covers every
            // unique download.
            preloadCountCallback?.Invoke(Total);
            IsLoaded = true;

            startTime = Time.unscaledTime;
            timeoutDuration = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.PreloadTimeout;
            // A configured timeout of zero or less falls back to 10 seconds.
            if (timeoutDuration <= 0)
            {
                timeoutDuration = defaultTimeout;
            }


            // With no URLs, Total and Downloaded are both 0, so the wait ends at once.
            yield return new WaitWhile(() => IsDownloading && !isTimeout);

            finishCallback?.Invoke();
        }

        void PreloadPromotionShopResources()
        {
            GameProduct[] gameProducts = GameAuthentication<PlayerData, GameData>.Instance.GameData.GameProducts;
            foreach(GameProduct gameProduct in gameProducts)
            {
                // Only promotion shop products with a non-empty payload are parsed. The payload is
                // JSON that may name a background image.
                if (gameProduct.Location != GameProduct.ShopLocation.HopeShopPromotion || string.IsNullOrEmpty(gameProduct.Payload))
                {
                    continue;
                }

                PromotionPayloadItem promotionPayload = JsonConvert.DeserializeObject<PromotionPayloadItem>(gameProduct.Payload);
                string backgroundImageURL = promotionPayload.BackgroundImageURL;
                if(!string.IsNullOrEmpty(backgroundImageURL))
                {
                    Download(backgroundImageURL);
                }
            }
        }

        void PreloadNewsBannerResources()
        {
            NewsData[] newsDatas = GameAuthentication<PlayerData, GameData>.Instance.GameData.NewsDatas;
            foreach (NewsData newsData in newsDatas)
            {
                if (!string.IsNullOrEmpty(newsData.BannerImageURL))
                {
                    Download(newsData.BannerImageURL);
                }
            }
        }

        void Download(string url)
        {
            // A URL is requested only once, however many products or news entries share it.
            if(!loadingList.Contains(url))
            {
                RemoteSpriteService.Instance.DownloadSprite(url, DownloadEnded);

                loadingList.Add(url);
            }
        }

        void DownloadEnded(bool success, Sprite sprite, string url)
        {
            // Failed downloads count too, so one bad URL cannot hold the wait until the timeout.
            Downloaded++;

            DownloadFinish?.Invoke(success);
        }
    }
}
