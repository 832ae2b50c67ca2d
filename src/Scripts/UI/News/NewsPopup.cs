/*
 * A popup carousel of the popup news that is meant to open at most once per server day.
 * ShouldDisplay gates it on news being available, the last open date, the tutorial state and the
 * player's PVP rank. On Start the popup loads the news, stores today's server date in PlayerPrefs
 * and shows the first item. Two banner instances take turns: each navigation hides the current one
 * and loads the next image into the other. Arrows and paging dots appear only when there is more
 * than one item, and navigation wraps around at both ends. A change in the news data reloads the
 * popup and resets it to the first item.
 */
namespace TaltaTix.Hope.UI.News
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using UnityEngine;
    using UnityEngine.UI;

    using TaltaTix.Backend;
    using TaltaTix.Dialog;
    using TaltaTix.Localization;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;
    using TaltaTix.UI;
    using TaltaTix.UserAuthentication;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.News;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.Tutorial;
    using TaltaTix.Hope.UserAuthentication;

    public class NewsPopup : BaseDialog
    {
        /// <summary>
        /// PlayerPrefs key holding the last date the popup was opened, stored in dateFormat.
        /// </summary>
        private const string lastOpenDateKey = "news_popup_open_date";
        private const string dateFormat = "yyyy-MM-dd";

        #region Serializable Fields

        [Header("Prefabs and Containers")]
        [SerializeField] [NotNull] private NewsBanner bannerPrefab = default;
        [SerializeField] [NotNull] private RectTransform bannerContainer = default;
        [SerializeField] [NotNull] private NewsPagingDot pagingDotPrefab = default;
        [SerializeField] [NotNull] private RectTransform pagingDotsContainer = default;

        [Header("Buttons")]
        [SerializeField] [NotNull] private HopeButton leftButton = default;
        [SerializeField] [NotNull] private HopeButton rightButton = default;
        [SerializeField] [NotNull] private HopeButton closeButton = default;
        [SerializeField] [NotNull] private HopeButton bannerButton = default;

        [Header("Content Texts")]
        [SerializeField] [NotNull] private LocalizedText headerText = default;
        [SerializeField] [NotNull] private LocalizedText descriptionText = default;
        #endregion

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        #region Private Variables

        private NewsData[] newsArray = default;
        private NewsBanner[] banners = default;
        private NewsData currentNews = default;

        /// <summary>
        /// The value -1 means no item has been shown yet, so OnActive skips redrawing before the
        /// first refresh.
        /// </summary>
        private int currentNewsIndex = -1;
        /// <summary>
        /// Starts at 0, so the first SetBanner hides banner 0 and shows banner 1, and later calls
        /// alternate between them.
        /// </summary>
        private int currentBannerIndex = 0;

        private List<NewsPagingDot> pagingDots = new List<NewsPagingDot>();

        /// <summary>
        /// The same dictionary instance is handed to both banners.
        /// </summary>
        private Dictionary<string, Sprite> cachedBannerDictionary = new Dictionary<string, Sprite>();
        #endregion

        #region Serializable Methods

        /// <summary>
        /// Redraws the current item whenever the dialog becomes active again, but not before
        /// RefreshUI has run.
        /// </summary>
        protected override void OnActive()
        {
            if (currentNewsIndex >= 0)
            {
                this.Navigate(currentNewsIndex);
            }
        }

        private void Awake()
        {
            this.leftButton.ButtonClicked += NavigatePrevious;
            this.rightButton.ButtonClicked += NavigateNext;
            this.closeButton.ButtonClicked += Close;
            this.bannerButton.ButtonClicked += OnBannerClicked;

            // Removed in OnDestroy; a data change calls RefreshUI, which returns the popup to the
            // first item.
            NewsManager.Instance.NewsDataChanged += RefreshUI;

            // Exactly two banners are created here, and SetBanner cycles between them by index
            // modulo 2.
            banners = new NewsBanner[2]
            {
                Instantiate(bannerPrefab, bannerContainer),
                Instantiate(bannerPrefab, bannerContainer),
            };
            foreach (var banner in banners)
            {
                banner.SetCacheDictionary(cachedBannerDictionary);
                banner.Hide();
            }
        }

        private void Start()
        {
            RefreshUI();
            // Recording today's date makes IsOpenedToday true, so ShouldDisplay returns false for
            // the rest of this server day.
            UpdateLastOpenDate();
        }

        [ContextMenu("Refresh UI")]
        private void RefreshUI()
        {
            newsArray = NewsManager.Instance.GetPopupNews();

            // With one item or none, the arrows and dots are hidden, so NavigateNext and
            // NavigatePrevious cannot be clicked.
            bool isArrowActive = newsArray.Length > 1;
            this.leftButton.gameObject.SetActive(isArrowActive);
            this.rightButton.gameObject.SetActive(isArrowActive);
            this.pagingDotsContainer.gameObject.SetActive(isArrowActive);

            // Adds or removes one dot per pass until the count matches; for example, 3 dots and 2
            // news items destroys the last dot. While the arrows are hidden, the dots are left as
            // they are because their container is inactive.
            while (isArrowActive && pagingDots.Count != newsArray.Length)
            {
                if (pagingDots.Count > newsArray.Length)
                {
                    int pagingDotIndex = pagingDots.Count - 1;
                    Destroy(pagingDots[pagingDotIndex].gameObject);
                    pagingDots.RemoveAt(pagingDotIndex);
                }
                else
                {
                    var newPagingDot = Instantiate(this.pagingDotPrefab, this.pagingDotsContainer);
                    this.pagingDots.Add(newPagingDot);
                }
            }

            // With an empty array, index 0 fails Navigate's range check, which logs and closes the
            // popup.
            this.Navigate(0);
        }

        private void NavigateNext()
        {
            // Wraps forward; with 3 items, index 2 goes to 0.
            int nextNewsIndex = (currentNewsIndex + 1) % newsArray.Length;
            Navigate(nextNewsIndex);
        }


        private void NavigatePrevious()
        {
            // Wraps backward; from index 0 with 3 items, it goes to 2.
            int prevNewsIndex = currentNewsIndex - 1;
            if (prevNewsIndex < 0)
            {
                prevNewsIndex = newsArray.Length - 1;
            }

            Navigate(prevNewsIndex);
        }

        private void Navigate(int index)
        {
            // Only the upper bound is checked; an empty array therefore logs an assertion and
            // closes the popup instead of showing anything.
            if (index >= newsArray.Length)
            {
                Debug.LogAssertion($"Invalid popup news index: {index}, news.Length: {newsArray.Length}");
                this.Close();
                return;
            }

            this.currentNewsIndex = index;
            currentNews = newsArray[index];
            this.headerText.text = currentNews.Header.Get();
            this.descriptionText.text = currentNews.Content.Get();

            SetBanner(currentNews.BannerImageURL);
            this.UpdatePagingDots();
        }

        private void SetBanner(string imageURL)
        {
            // Hides the banner now showing and then loads the new image into the other one.
            if (this.currentBannerIndex >= 0)
            {
                this.banners[this.currentBannerIndex].Hide();
            }

            this.currentBannerIndex = (this.currentBannerIndex + 1) % this.banners.Length;
            var nextBanner = this.banners[this.currentBannerIndex];
            nextBanner.SetImageURL(imageURL);
            nextBanner.Show();
        }

        private void UpdatePagingDots()
        {
            // Dot i is selected only when i equals the current item index.
            for (int i = 0; i < this.pagingDots.Count; i++)
            {
                var pagingDot = this.pagingDots[i];
                pagingDot.SetIsSelected(this.currentNewsIndex == i);
            }
        }

        private void OnBannerClicked()
        {
            NewsManager.Instance.PerformNewsAction(this.currentNews);
        }

        #endregion

        /// <summary>
        /// The conditions are tested left to right and stop at the first false one: popup news
        /// exists, the popup has not opened today, no tutorial checkpoint is active, and the PVP
        /// rank reaches the configured threshold.
        /// </summary>
        public static bool ShouldDisplay()
        {
            return NewsManager.Instance.HasPopupNews()
                    && !IsOpenedToday()
                    && TutorialManager.Instance.Checkpoint == TutorialCheckpoint.None
                    && PlayerManager.Instance.CurrentPlayer.Profile.GetPVPRank().Rank >= Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.NewsPopupPVPRank;

        }

        private static bool IsOpenedToday()
        {
            // Compares the server's local date with the stored date; a missing date gives
            // MinValue, which never equals today.
            return MonoSingleton<BackendService>.Instance.ServerDateTimeLocal.Date == GetLastOpenDate();
        }

        private static DateTime GetLastOpenDate()
        {
            DateTime result;
            string dateString = PlayerPrefs.GetString(lastOpenDateKey);
            // A missing key or a value not in yyyy-MM-dd format is treated as never opened.
            if (string.IsNullOrEmpty(dateString) ||
                !DateTime.TryParseExact(dateString, dateFormat, null, DateTimeStyles.None, out result))
            {
                result = DateTime.MinValue;
            }

            return result;
        }

        private void UpdateLastOpenDate()
        {
            // Uses the server clock, like IsOpenedToday, so the date is written and compared on
            // the same clock.
            var lastOpenDate = MonoSingleton<BackendService>.Instance.ServerDateTimeLocal.Date;
            string lastOpenDateString = lastOpenDate.ToString(dateFormat);
            PlayerPrefs.SetString(lastOpenDateKey, lastOpenDateString);
            // Writes the preference to disk now rather than waiting for the application to quit.
            PlayerPrefs.Save();
        }

        private void OnDestroy()
        {
            // Skips unsubscribing when NewsManager reports that it has no instance.
            if (NewsManager.HasInstance)
            {
                NewsManager.Instance.NewsDataChanged -= RefreshUI;
            }
        }
    }
}
