/*
 * Clan search screen. Awake sets default filters (international country, open clans, rating 0) and
 * loads recommended clans. After that the player can search by name, change filters in the
 * advanced dialog, or open clan creation. Both search paths end in OnSearchCompleted, which stores
 * the array and rebuilds one ClansSearchDialogItem row per result. SetActivePanel shows exactly
 * one of the loading, empty-message and result panels, and blocks input while loading. Each row
 * runs its own join flow against ClanSystem, fetching fresh clan info and checking the player's
 * PVP rating before sending a join request.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Requests;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClansSearchDialog : ClanBaseDialog
    {
        [SerializeField, NotNull] private ClansSearchDialogItem clansSearchDialogItemPrefab = null;
        [SerializeField, NotNull] private GameObject panelLoading = null;
        [SerializeField, NotNull] private GameObject panelMessage = null;
        [SerializeField, NotNull] private GameObject panelSearchResult = null;

        [SerializeField, NotNull] private Text searchFieldTitle = null;
        [SerializeField, NotNull] private HopeButton buttonSearch = null;
        [SerializeField, NotNull] private InputField searchInputField = null;
        [SerializeField, NotNull] private RectTransform itemsContainer = null;
        [SerializeField, NotNull] private HopeButton buttonCreate = null;
        [SerializeField, NotNull] private HopeButton buttonAdvancedSearch = null;

        /// <summary>
        /// Added in Awake and used only to block input while the loading panel is up.
        /// </summary>
        private CanvasGroup dialogCanvasGroup;

        /// <summary>
        /// These filters persist between openings of the advanced dialog: they are passed into its
        /// Init and replaced when it applies. A rating of 0 means SearchClans uses the player's own
        /// PVP rating instead.
        /// </summary>
        private GameDataCountry filterCountry;
        private ClanType filterClanType;
        private long filterPvpRatingRequired;

        /// <summary>
        /// Rows currently on screen; every refresh destroys and rebuilds them.
        /// </summary>
        private List<ClansSearchDialogItem> items = new List<ClansSearchDialogItem>();
        /// <summary>
        /// Starts empty, so a refresh before any result arrives shows the message panel rather than
        /// failing.
        /// </summary>
        private ClanSearchResultData[] searchResult = new ClanSearchResultData[0];

        private void Awake()
        {
            // Must run before SearchRecommendedClans below, because SetActivePanel writes to this
            // CanvasGroup.
            dialogCanvasGroup = gameObject.AddComponent<CanvasGroup>();

            buttonAdvancedSearch.ButtonClicked += OnButtonAdvancedSearchClick;
            buttonSearch.ButtonClicked += OnButtonSearchClick;
            buttonCreate.ButtonClicked += OnButtonCreateClick;

            filterCountry = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCountryInternational();
            filterClanType = ClanType.Open;
            filterPvpRatingRequired = 0;
            // Starts the recommended-clans request right away, so the dialog opens on the loading
            // panel.
            SearchRecommendedClans();
        }

        protected override void OnActive()
        {
            base.OnActive();
            // Level gate check; Unity only evaluates Debug.Assert in builds with assertions
            // enabled.
            Debug.Assert(PlayerManagement.CurrentPlayer.Profile.Level >= Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.ClanUnlockLevel,
                         "Player should not be able to access this, until at least level: " + Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.ClanUnlockLevel);
        }

        private void OnButtonSearchClick()
        {
            // An empty field shows a message and sends no request; whitespace-only text is not
            // empty and is searched.
            if (string.IsNullOrEmpty(searchInputField.text))
            {
                HopeDialogHelper.ShowMessage(LocalizationKeyExtension.Get("clans/search/no-name-title"),
                                                 LocalizationKeyExtension.Get("clans/search/no-name-message"));
            }
            else
            {
                SearchClans(searchInputField.text);
            }
        }

        private void OnButtonAdvancedSearchClick()
        {
            var clansSearchAdvancedDialog = TaltaTix.Utilities.MonoSingleton<DialogManager>.Instance.Factory.Create<ClansSearchAdvancedDialog>();
            TaltaTix.Utilities.MonoSingleton<DialogManager>.Instance.ShowDialog(clansSearchAdvancedDialog);
            clansSearchAdvancedDialog.Init(filterCountry, filterClanType, filterPvpRatingRequired);
            // The lambda parameters shadow the fields, hence the this. assignments. RefreshItems
            // only rebuilds rows from the stored searchResult, so new filters apply from the next
            // name search.
            clansSearchAdvancedDialog.Apply += (GameDataCountry filterCountry, ClanType filterClanType, long filterPvpRatingRequired) =>
            {
                this.filterCountry = filterCountry;
                this.filterClanType = filterClanType;
                this.filterPvpRatingRequired = filterPvpRatingRequired;
                RefreshItems();
            };
        }

        private void OnButtonCreateClick()
        {
            var createDialog = TaltaTix.Utilities.MonoSingleton<DialogManager>.Instance.Factory.Create<ClanCreationDialog>();
            createDialog.Init();
            TaltaTix.Utilities.MonoSingleton<DialogManager>.Instance.ShowDialog(createDialog);
        }

        private void SearchClans(string pattern)
        {
            SetActivePanel(panelLoading);
            searchFieldTitle.text = LocalizationKeyExtension.Get("clans/search-dialog/search-results-title");
            // Example: with the filter at 0 and a player rating of 1200 the search uses 1200; with
            // the filter at 1500 it uses 1500.
            long pvpRating = filterPvpRatingRequired == 0 ? PlayerManagement.CurrentPlayer.Profile.PVPRating : filterPvpRatingRequired;
            // The call is chosen by which filters are "any". If both country code "ANY" and type
            // Any are set, it searches by name only and sends no rating. If only the country is
            // ANY, it searches with the type and rating. If only the type is Any, it searches with
            // the country code and rating. Otherwise it uses all of them.
            if (filterClanType == ClanType.Any && filterCountry.CountryCode == "ANY")
            {
                Singleton<ClanSystem>.Instance.Search.SearchClansByName(pattern, OnSearchCompleted);
            }
            else if (filterCountry.CountryCode == "ANY")
            {
                Singleton<ClanSystem>.Instance.Search.SearchClanByAnyCountry(pattern, filterClanType, pvpRating, OnSearchCompleted);
            }
            else if (filterClanType == ClanType.Any)
            {
                Singleton<ClanSystem>.Instance.Search.SearchClanByAnyType(pattern, filterCountry.CountryCode, pvpRating, OnSearchCompleted);
            }
            else 
            {
                Singleton<ClanSystem>.Instance.Search.SearchClanByCountry(pattern, filterCountry.CountryCode, filterClanType, pvpRating, OnSearchCompleted);
            }
        }

        private void SearchRecommendedClans()
        {
            SetActivePanel(panelLoading);
            // This title differs from the search-results title set in SearchClans, so the header
            // tells recommended lists apart from searches.
            searchFieldTitle.text = LocalizationKeyExtension.Get("clans/search-dialog/search-title");
            Singleton<ClanSystem>.Instance.Search.GetRecommendedClans(OnSearchCompleted);
        }

        private void OnSearchCompleted(ClanSearchResultData[] clansSearchResult)
        {
            // Replaces the previous results entirely; the rows are rebuilt from this array.
            searchResult = clansSearchResult;
            RefreshItems();
        }

        private void RefreshItems()
        {
            // Old rows are destroyed first so results from two searches never mix in the
            // container.
            for (int i = 0; i < items.Count; ++i)
            {
                Destroy(items[i].gameObject);
            }
            items.Clear();
            for (int i = 0; i < searchResult.Length; ++i)
            {
                CreateItem(searchResult[i]);
            }
            // An empty result array shows the message panel.
            var hasClans = items.Count > 0;
            if (hasClans)
            {
                SetActivePanel(panelSearchResult);
            }
            else
            {
                SetActivePanel(panelMessage);
            }
        }

        private void CreateItem(ClanSearchResultData data)
        {
            var item = Instantiate(clansSearchDialogItemPrefab);
            // Passing false for worldPositionStays lets the row take its layout from the container
            // instead of keeping its world position.
            item.transform.SetParent(itemsContainer, false);
            item.SetData(data);
            items.Add(item);
        }

        private void SetActivePanel(GameObject panel)
        {
            // Exactly one panel is active when one of the three is passed. Any other object hides
            // all three and leaves the dialog interactable.
            panelLoading.SetActive(panel == panelLoading);
            panelMessage.SetActive(panel == panelMessage);
            panelSearchResult.SetActive(panel == panelSearchResult);
            dialogCanvasGroup.interactable = panel != panelLoading;
        }
    }

    public class ClansSearchDialogItem : MonoBehaviour
    {
        /// <summary>
        /// Fixed denominator for the member count: a clan with 37 members shows "37/50".
        /// </summary>
        private const int maximumAmountOfMembers = 50;

        [SerializeField] private ClanBadge badge = null;
        [SerializeField] private Text clanName = null;
        [SerializeField] private Text membersAmount = null;
        [SerializeField] private Text pvpScore = null;
        [SerializeField] private HopeButton showClanButton = null;

        [SerializeField] private HopeButton joinButton = null;
        [SerializeField] private Text joinButtonLabel = null;
        [SerializeField] private Text stateLabel = null;

        /// <summary>
        /// Kept so the button handlers know which clan ID to act on.
        /// </summary>
        private ClanSearchResultData clanData;

        public void SetData(ClanSearchResultData data)
        {
            clanData = data;
            badge.SetData(data.Badge);
            clanName.text = data.Name;
            pvpScore.text = data.PVPScore.ToString();
            membersAmount.text = string.Format("{0}/{1}", data.MembersAmount, maximumAmountOfMembers);
            // Maps clan type to the join area. Closed shows a disabled message, Open a join
            // button, and Request either a request button or a waiting message. Any other type
            // leaves the join area as it was.
            switch (data.Type)
            {
                case ClanType.Closed:
                    SetJoinState(JoinState.Closed);
                    break;
                case ClanType.Open:
                    SetJoinState(JoinState.Join);
                    break;
                case ClanType.Request:
                    // Shows the waiting message instead of the request button if the player
                    // already has a pending request to this clan.
                    SetJoinState(PlayerManagement.CurrentPlayer.Data.HaveActiveRequestToJoinClan(clanData.ID) ? JoinState.Wait : JoinState.Request);
                    break;
            }
        }

        private void Awake()
        {
            showClanButton.ButtonClicked += OnShowClanButtonClick;
            joinButton.ButtonClicked += OnJoinButtonClick;
        }

        private void OnShowClanButtonClick()
        {
            ClanDialog.Show(clanData.ID);
        }

        private void OnJoinButtonClick()
        {
            // If the shared create/join conditions fail, nothing happens here and no overlay is
            // shown.
            if (!Singleton<ClanSystem>.Instance.CheckCreateAndJoinClanCommonConditions())
            {
                return;
            }
            // Every path below calls LoadingFinish exactly once: fetch failure, rating too low, or
            // after any join request status.
            LoadingOverlay.ShowLoading(true);
            // Fresh clan info is fetched so the rating requirement is current rather than taken
            // from the search snapshot. Inside this lambda, clanData is the fetched ClanData,
            // which shadows the field.
            Singleton<ClanSystem>.Instance.GetClanInfo(clanData.ID, (bool isSuccess, ClanData clanData) => {
                if (isSuccess)
                {
                    var clan = new Clan(clanData);
                    // Example: a player rated 900 against a requirement of 1000 sees the
                    // not-enough-rating message and no join request is sent.
                    if (PlayerManagement.CurrentPlayer.Profile.PVPRating < clan.Data.PvpRatingRequired)
                    {
                        HopeDialogHelper.ShowMessage(
                            LocalizationKeyExtension.Get("clans/common/error/failed-to-join-clan"),
                            LocalizationKeyExtension.Get("clans/common/error/not-enough-rating-to-join"),
                            null);

                        LoadingOverlay.LoadingFinish();
                    }
                    else
                    {
                        clan.JoinRequest((JoinClanRequestResult.ResultStatus status, string errorMessage) =>
                        {
                            switch (status)
                            {
                                case JoinClanRequestResult.ResultStatus.Joined:
                                    // An immediate join closes every clan dialog, including this
                                    // search, then opens the joined clan.
                                    ClanUIUtils.CloseAllClanDialogs();
                                    ClanDialog.ShowOnJoin(clanData.ID);
                                    break;
                                case JoinClanRequestResult.ResultStatus.Sent:
                                    // A sent request switches this row to the waiting message and
                                    // logs an analytics event.
                                    SetJoinState(JoinState.Wait);
                                    TaltaTix.Utilities.MonoSingleton<HopeAnalytics>.Instance.Clan.LogJoinClanRequested(clanData.ID);
                                    break;
                                case JoinClanRequestResult.ResultStatus.Error:
                                    HopeDialogHelper.ShowMessage(
                                        LocalizationKeyExtension.Get("clans/common/error/unable-to-join-clan"),
                                        errorMessage);
                                    break;
                            }

                            LoadingOverlay.LoadingFinish();
                        });
                    }
                }
                else
                {
                    LoadingOverlay.LoadingFinish();
                }
            });
        }

        /// <summary>
        /// Join and Request show the button with different labels; Closed and Wait hide the button
        /// and show a text label instead.
        /// </summary>
        private void SetJoinState(JoinState state)
        {
            switch (state)
            {
                case JoinState.Join:
                    ShowJoinButton(LocalizationKeyExtension.Get("clans/common/join-button"));
                    break;
                case JoinState.Request:
                    ShowJoinButton(LocalizationKeyExtension.Get("clans/common/join-request-button"));
                    break;
                case JoinState.Closed:
                    ShowStateMessage(LocalizationKeyExtension.Get("clans/search-dialog/join-disabled-message"));
                    break;
                case JoinState.Wait:
                    ShowStateMessage(LocalizationKeyExtension.Get("clans/search-dialog/join-request-sent-message"));
                    break;
            }
        }

        private enum JoinState
        {
            Join,
            Request,
            Wait,
            Closed
        }

        private void ShowJoinButton(string label)
        {
            SetElementActive(joinButton);
            joinButtonLabel.text = label;
        }

        private void ShowStateMessage(string label)
        {
            SetElementActive(stateLabel);
            stateLabel.text = label;
        }

        /// <summary>
        /// Shows either the button or the label; passing any other element hides both.
        /// </summary>
        private void SetElementActive(MonoBehaviour element)
        {
            joinButton.gameObject.SetActive(element == joinButton);
            stateLabel.gameObject.SetActive(element == stateLabel);
        }
    }
}
