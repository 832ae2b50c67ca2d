/*
 * Shows every news item from NewsManager as a tab list with one detail pane. Refreshing destroys
 * all tabs and banners, takes a new snapshot of the news and builds one tab per item, then selects
 * the first. Selecting a tab highlights it, fills the header and description, and shows that
 * item's banner. Banners are built the first time their item is shown and kept by news id. The
 * action button is styled for the shop or normally and runs the selected item's action. The dialog
 * rebuilds itself whenever NewsManager reports changed data, and it drops its handlers on close.
 */
namespace TaltaTix.Hope.UI.News
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Backend;
    using TaltaTix.Dialog;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Localization;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;
    using TaltaTix.UI;
    using TaltaTix.Hope.News;
    using TaltaTix.Hope.UserAuthentication;


    public class NewsDialog : BaseDialog
    {
        #region Serializable Fields
        [SerializeField] [NotNull] private PrefabPlaceholder topBarPlaceholder = default;

        [SerializeField] [NotNull] private Text header = default;
        [SerializeField] [NotNull] private Text description = default;
        [SerializeField] [NotNull] private TAButtonWithEvent newsButton = default;
        [SerializeField] [NotNull] private Transform leftPanelContentRoot = default;
        [SerializeField] [NotNull] private Transform newsBannerRoot = default;
        [SerializeField] [NotNull] private ScrollRect leftPanelScrollRect = default;

        [SerializeField] [NotNull] private NewsTabItem tabItemPrefab = default;
        [SerializeField] [NotNull] private NewsBanner newsBannerPrefab = default;

        [Header("Button Setup")]
        [SerializeField] [NotNull] private Image buttonImage = default;
        [SerializeField] [NotNull] private Text newsButtonText = default;

        [SerializeField] [NotNull] private Sprite normalButtonSprite = default;
        [SerializeField] [NotNull] private Sprite shopButtonSprite = default;

        [SerializeField] private Color normalButtonTextColor = default;
        [SerializeField] private Color shopButtonTextColor = default;
        #endregion

        #region Private Fields
        /// <summary>
        /// Owns the instantiated tab objects; each one has OnChangeTab attached until the next
        /// refresh destroys it.
        /// </summary>
        private List<NewsTabItem> tabs = default;
        /// <summary>
        /// Banners keyed by NewsID, added the first time an item is shown; after a refresh it holds
        /// only the banners viewed since then.
        /// </summary>
        private Dictionary<string, NewsBanner> bannerDict = default;

        /// <summary>
        /// Snapshot taken on refresh; tab selection looks news up here, so it must match the tabs
        /// built from it.
        /// </summary>
        private NewsData[] allNews = default;
        /// <summary>
        /// Null before any selection and right after a refresh, which OnChangeTab's early return
        /// and the button handler both depend on.
        /// </summary>
        private NewsData currentNewsData = null;
        #endregion

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        protected override void OnCreated()
        {
            base.OnCreated();

            var topBar = this.topBarPlaceholder.Instantiate<TopBar>();
            topBar.SetTitle("news/title".Get());

            // Both collections must exist before RefreshUI, which iterates and clears them.
            tabs = new List<NewsTabItem>();
            bannerDict = new Dictionary<string, NewsBanner>();

            RefreshUI();
            newsButton.ButtonClicked += OnClickNewsButton;

            // Removed again in OnClosed; until then any change in the news data rebuilds the whole
            // dialog.
            NewsManager.Instance.NewsDataChanged += OnNewsDataChange;

        }

        private void RefreshUI()
        {
            foreach (var tabItem in tabs)
            {
                // Detach the handler before destroying, so the old tab no longer calls back into
                // this dialog.
                tabItem.TabSelected -= OnChangeTab;
                Destroy(tabItem.gameObject);
            }
            tabs.Clear();

            // Old banners are destroyed too, so the banner cache matches the new snapshot.
            foreach (var banner in bannerDict)
            {
                Destroy(banner.Value.gameObject);
            }
            bannerDict.Clear();

            allNews = NewsManager.Instance.GetAllNews();
            foreach (var newsData in allNews)
            {
                CreateTab(newsData);
            }

            // Reset before selecting, or OnChangeTab would return early when the first new item
            // has the same id as the previous selection.
            currentNewsData = null;
            // With no news, nothing is selected and the header, description and button keep their
            // last values.
            if (allNews.Length > 0)
            {
                OnChangeTab(allNews[0].NewsID);
            }

            // scroll the list back to top
            var leftPanelContentRootLocalPosition = leftPanelContentRoot.transform.localPosition;
            leftPanelContentRootLocalPosition.y = 0;
            leftPanelContentRoot.transform.localPosition = leftPanelContentRootLocalPosition;
            // Stops inertial scrolling, which would otherwise carry the content away from the top
            // position just set.
            leftPanelScrollRect.StopMovement();
        }

        private void ShowNewsContent(NewsData data)
        {
            this.header.text = data.Header.Get();
            this.description.text = data.Content.Get();

            // A banner is created lazily the first time this item is shown and reused on later
            // visits.
            if (!bannerDict.ContainsKey(data.NewsID))
            {
                bannerDict.Add(data.NewsID, CreateBanner(data.BannerImageURL));
            }
            // Only the banner for the shown item stays active; all others in the cache are hidden.
            foreach (KeyValuePair<string, NewsBanner> banner in bannerDict)
            {
                bool isShow = banner.Key == data.NewsID;
                banner.Value.gameObject.SetActive(isShow);
            }

            newsButtonText.text = data.LinkText.Get();

            // Shop styling applies only when there is no link URL and the location is a shop page.
            // For example, an empty LinkURL with ShopCurrency gets the shop sprite, while any
            // non-empty LinkURL gets the normal style whatever the location.
            bool forceShopButton = string.IsNullOrEmpty(data.LinkURL) && (data.Location == GameLocation.ShopOffer || data.Location == GameLocation.ShopCurrency);
            if (forceShopButton)
            {
                newsButtonText.color = this.shopButtonTextColor;
                this.buttonImage.sprite = this.shopButtonSprite;
            }
            else
            {
                newsButtonText.color = this.normalButtonTextColor;
                this.buttonImage.sprite = this.normalButtonSprite;
            }
        }

        private NewsTabItem CreateTab(NewsData newsData)
        {
            var newTab = Instantiate(tabItemPrefab);
            // Passing false keeps the prefab's local layout values under the new parent instead of
            // keeping its world position.
            newTab.transform.SetParent(this.leftPanelContentRoot, false);

            // Subscribed before Init; Init itself only resets the highlight to the unselected
            // state.
            newTab.TabSelected += OnChangeTab;
            newTab.Init(newsData.Header.Get(), newsData.NewsID);
            tabs.Add(newTab);
            return newTab;
        }

        private NewsBanner CreateBanner(string imageURL)
        {
            var newBanner = Instantiate(newsBannerPrefab);
            newBanner.transform.SetParent(newsBannerRoot, false);
            newBanner.SetImageURL(imageURL);
            return newBanner;
        }

        private void OnChangeTab(string newsID)
        {
            // Clicking the already selected tab does nothing.
            if (currentNewsData != null && newsID == currentNewsData.NewsID) return;

            foreach (var tabItem in tabs)
            {
                tabItem.ShowHighlight(tabItem.NewsID == newsID);
            }

            // Tab ids come from the same snapshot, so the lookup should match; the assert reports
            // a mismatch in development builds.
            currentNewsData = Array.Find(allNews, x => x.NewsID == newsID);
            Debug.Assert(currentNewsData != null, $"News id {newsID} not match with tab data");

            ShowNewsContent(currentNewsData);
        }

        private void OnClickNewsButton()
        {
            // Nothing is selected when the news list is empty.
            if (this.currentNewsData == null)
            {
                return;
            }
            NewsManager.Instance.PerformNewsAction(this.currentNewsData);
        }

        private void OnNewsDataChange()
        {
            this.RefreshUI();
        }

        /// <summary>
        /// Only the button and manager handlers are removed here; tab handlers are removed during
        /// RefreshUI.
        /// </summary>
        protected override void OnClosed()
        {
            base.OnClosed();
            newsButton.ButtonClicked -= OnClickNewsButton;
            NewsManager.Instance.NewsDataChanged -= OnNewsDataChange;
        }
    }
}
