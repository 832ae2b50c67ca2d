/*
 * Keeps the current news entries keyed by their ID and answers queries over them for the news UI.
 * Init fills the dictionary from the logged-in game data, keeping only active entries, and then
 * subscribes to news responses from the game server. Each response inserts or replaces entries by
 * ID and then raises NewsDataChanged so listeners can query again. PerformNewsAction turns one
 * entry into an action: it opens the entry's link when it has a URL, and otherwise opens an
 * in-game dialog chosen by its location. Init must run before any query, since the dictionary is
 * created there.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.News;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.News
{
    public class NewsManager : Singleton<NewsManager>, IServerEventListener
    {
        /// <summary>
        /// Holds one entry per NewsID; a later server entry with the same ID replaces the earlier
        /// one.
        /// </summary>
        private Dictionary<string, NewsData> newsDict;

        public event Action NewsDataChanged;

        public void Init()
        {
            var newsDatas = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.NewsDatas;
            Debug.Assert(newsDatas != null, "News data incorrect");

            newsDict = new Dictionary<string, NewsData>();
            // Inactive entries from the login data are skipped. A duplicate NewsID among the
            // active ones makes Dictionary.Add throw.
            foreach (NewsData news in newsDatas)
            {
                if (news.IsActive)
                {
                    newsDict.Add(news.NewsID, news);
                }
            }

            // Registration happens after the dictionary exists, because OnServerEvent writes into
            // it.
            MonoSingleton<BackendService>.Instance.RegisterServerEventListener(ConnectionType.GameServer, this, new string[] { NewsDataResponse.ActionName });
        }

        public NewsData[] GetAllNews()
        {
            // Returns a new array, so callers can't change the dictionary through it. The order
            // follows dictionary enumeration.
            return newsDict.Values.ToArray();
        }

        public NewsData[] GetPopupNews()
        {
            return newsDict.Values.Where(x => x.IsPopup).ToArray();
        }

        public bool HasPopupNews()
        {
            bool hasPopupNews = false;
            // Stops at the first popup entry and builds no array, unlike GetPopupNews.
            foreach (NewsData item in newsDict.Values)
            {
                if (item.IsPopup)
                {
                    hasPopupNews = true;
                    break;
                }
            }
            return hasPopupNews;
        }

        public void PerformNewsAction(NewsData news)
        {
            // A non-empty LinkURL takes precedence; Location is used only when the URL is null or
            // empty.
            bool performToURL = !string.IsNullOrEmpty(news.LinkURL);
            if (performToURL)
            {
                Application.OpenURL(news.LinkURL);
            }
            else
            {
                NewsManager.Instance.GoToLocation(news.Location);
            }
        }

        void IServerEventListener.OnServerEvent(ServerEvent serverEvent)
        {
            Debug.Assert(serverEvent.ModelData is NewsDataResponse, "News server event has wrong type!");

            NewsDataResponse response = serverEvent.ModelData as NewsDataResponse;
            Debug.Assert(response != null, "News ServerEvent incorrect data");

            // Server entries are stored without the IsActive check that Init applies. Each one
            // overwrites any entry with the same NewsID.
            foreach (NewsData news in response.NewsData)
            {
                if (newsDict.ContainsKey(news.NewsID))
                {
                    newsDict[news.NewsID] = news;
                }
                else
                {
                    newsDict.Add(news.NewsID, news);
                }
            }

            // Raised once per response, after all of its entries are merged, not once per entry.
            NewsDataChanged?.Invoke();
        }

        private void GoToLocation(GameLocation gameLocation)
        {
            // Both shop locations open the same dialog. The tab is selected before ShowDialog so
            // the dialog opens on that panel.
            if (gameLocation == GameLocation.ShopOffer)
            {
                ShopDialog shopDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ShopDialog>();
                shopDialog.SelectTab(ShopPanelType.Promotion);
                MonoSingleton<DialogManager>.Instance.ShowDialog(shopDialog);
            }
            else if (gameLocation == GameLocation.ShopCurrency)
            {
                ShopDialog shopDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ShopDialog>();
                shopDialog.SelectTab(ShopPanelType.Bank);
                MonoSingleton<DialogManager>.Instance.ShowDialog(shopDialog);
            }
            else if (gameLocation == GameLocation.TournamentOverview)
            {
                HopeDialogHelper.ShowTournamentDialog();
            }            
            else if (gameLocation == GameLocation.Inbox)
            {
                // For Inbox and any location not listed above, an assertion is logged and nothing
                // is opened.
                Debug.LogAssertion($"GameLocation ID {gameLocation.Value} not support yet");
            }
            else
            {
                Debug.LogAssertion($"GameLocation ID {gameLocation.Value} missing handle");
            }
        }
    }
}
