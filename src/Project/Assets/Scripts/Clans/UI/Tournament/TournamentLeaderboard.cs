/*
 * Leaderboard tab of the tournament dialog. Init writes the tournament name and dates, subscribes
 * to tournament-info changes and refreshes. A refresh requests the leaderboard from the tournament
 * manager only once server time has reached the start date. Rows are drawn through a pooled
 * vertical renderer: the controller is told how many rows of one fixed height exist, and it calls
 * back CreateItem and RemoveItem to rent and return pooled row objects by index.
 */
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Pooling;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentLeaderboard : BaseTournamentContent
    {
        private       CountdownTimer                                              refreshTimer        = new CountdownTimer();
        /// <summary>
        /// Pool key shared by Awake, CreateItem and OnDestroy; the pool is destroyed together with
        /// this tab.
        /// </summary>
        private const string                                                      itemPoolName        = "clan_leaderboard_row";
        [SerializeField] [NotNull] private    Text                                tournamentName;
        [SerializeField] [NotNull] private    Text                                tournamentDate;
        [SerializeField] [NotNull] private    GameObject                          noLeaderboardDataPanel;
        [SerializeField] [NotNull] private TournamentClanLeaderboardRowItem       rowPrefab;
        [SerializeField] [NotNull] private Transform                              contentPanel;
        [SerializeField] [NotNull] private TournamentLeaderboardRenderController renderController;
        [SerializeField] private           PoolOptions                            poolOption;
        /// <summary>
        /// Row height taken from the prefab in Awake; every row is laid out at this one height.
        /// </summary>
        private                            float                                  contentHeight;
        private TournamentLeaderboardItem[] leaderboardItemData;
        private                            TournamentManager       tournamentManager;
        public override TournamentTabType  GetTabType() => TournamentTabType.Leaderboard;
        private         int                latestRound  => detailDialog.TournamentData.GetCurrentRound() - 1;

        public override void Init(TournamentDialog dialog)
        {
            base.Init(dialog);
            tournamentManager = Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager;
            var tournament  = dialog.TournamentData;
            tournamentName.text = tournament.LocalizationName.Get();
            var tournamentStartDate = TimeFormat.Format(tournament.StartDate);
            var tournamentEndDate   = TimeFormat.Format(tournament.GetTournamentEndDate());
            tournamentDate.text = string.Format("tournament/overview/round-date-format".Get(), tournament.RoundAmount, tournamentStartDate, tournamentEndDate);
            tournamentManager.CurrentTournamentInfoChanged += OnTournamentInfoChange;
            RefreshUI();
        }

        /// <summary>
        /// Called by the render controller with a row index into leaderboardItemData. The rented
        /// row is parented to contentPanel, a missing total score shows as 0, and the player's own
        /// clan gets the highlight frame.
        /// </summary>
        public RectTransform CreateItem(int index)
        {
            var item = MonoSingleton<PoolManager>.Instance.RentObject(itemPoolName, contentPanel) as TournamentClanLeaderboardRowItem;
            var info = leaderboardItemData[index];
            item.Init(info);
            item.SetScore(info.TotalScore.GetValueOrDefault(0));
            var isLocalPlayerClanInfo = info.ClanID == Singleton<ClanSystem>.Instance.PlayerClan.Data.ID;
            item.SetCurrentFrame(isLocalPlayerClanInfo);
            var rTform = item.GetComponent<RectTransform>();
            return rTform;
        }

        public void RemoveItem(PoolObject item) => MonoSingleton<PoolManager>.Instance.ReturnObject(item);

        private void OnTournamentInfoChange(ClanTournamentInfo info) => RefreshUI();

        private void RefreshUI()
        {
            // Before the start date there is nothing to fetch, so the empty-state panel is shown
            // without a request.
            var isTournamentStart = MonoSingleton<BackendService>.Instance.ServerDateTime >= tournamentManager.GetCurrentTournamentData().StartDate;
            if (isTournamentStart)
            {
                RequestLeaderboardData();
            }
            else
            {
                noLeaderboardDataPanel.SetActive(true);
            }
        }

        private void RequestLeaderboardData() => tournamentManager.GetTournamentLeaderboard((isSuccess, response) =>
        {
            // A failed request leaves the previous rows and panel state unchanged.
            if (!isSuccess) return;
            leaderboardItemData = response.Leaderboard;
            // Null and empty arrays both count as no data and show the empty-state panel.
            var hasData = leaderboardItemData != null && leaderboardItemData.Length > 0;
            noLeaderboardDataPanel.SetActive(!hasData);
            if (hasData)
                InitLeaderboardContent();
        });

        private void InitLeaderboardContent()
        {
            // The controller is cleared before the new row count is added, so each refresh
            // replaces the rows instead of appending to them.
            renderController.Clear();
            renderController.AddRowInfo(contentHeight, leaderboardItemData.Length);
            renderController.InitContentSizeAndPosition();
        }

        private void Awake()
        {
            // The pool and the row height are prepared here because CreateItem and
            // InitLeaderboardContent both use them.
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(itemPoolName, rowPrefab, poolOption);
            contentHeight = rowPrefab.GetComponent<RectTransform>().rect.height;
        }

        private void OnDestroy()
        {
            if (MonoSingleton<PoolManager>.HasInstance)
            {
                MonoSingleton<PoolManager>.Instance.DestroyPool(itemPoolName);
            }

            tournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoChange;
        }
    }
}
