/*
 * Shows the final clan leaderboard as a virtualised list. Init stores the leaderboard and tells
 * the render controller there is one row per entry, and the controller calls CreateItem and
 * RemoveItem as rows scroll in and out of view. Rows are rented from a named pool that Awake
 * creates and OnDestroy destroys.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using TournamentLeaderboardItem = TaltaTix.Hope.Clans.Tournament.TournamentLeaderboardItem;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentFinalResultDialog : BaseDialog
    {
        /// <summary>
        /// One pool key shared by pool creation, renting and destruction.
        /// </summary>
        private const string itemPoolName = "clan_result_row_item";
        [SerializeField] private PoolOptions poolOptions;
        [SerializeField, NotNull] private Text tournamentName;
        [SerializeField, NotNull] private Transform contentPanel;
        [SerializeField, NotNull] private TournamentClanResultRowItem contentPrefab;
        [SerializeField] private float contentHeight = 150;
        [SerializeField, NotNull] private TournamentFinalResultRenderController renderController;
        [SerializeField, NotNull] private HopeButton okayButton;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        private TournamentLeaderboardItem[] leaderboardItemData;

        public void Init(TournamentDataLiveOps tournamentData, TournamentLeaderboardItem[] finalLeaderboard)
        {
            leaderboardItemData = finalLeaderboard;
            tournamentName.text = tournamentData.LocalizationName.Get();
            InitResultContent();
        }

        /// <summary>
        /// index is the row's position in the leaderboard array. The row whose clan ID matches the
        /// player's clan gets the current-clan frame.
        /// </summary>
        public RectTransform CreateItem(int index)
        {
            TournamentClanResultRowItem item = PoolManager.Instance.RentObject(itemPoolName, contentPanel) as TournamentClanResultRowItem;
            var rowItem = leaderboardItemData[index];
            item.Init(rowItem);
            item.SetupByRank(rowItem.Rank);
            bool currentClan = rowItem.ClanID == ClanSystem.Instance.PlayerClan.Data.ID;
            item.SetCurrentFrame(currentClan);

            return item.GetComponent<RectTransform>();
        }

        public void RemoveItem(PoolObject item)
        {
            PoolManager.Instance.ReturnObject(item);
        }

        private void InitResultContent()
        {
            renderController.Clear();
            // Adds one row of contentHeight for each leaderboard entry, so 8 entries give 8 rows
            // of 150 at the default height.
            renderController.AddRowInfo(contentHeight, leaderboardItemData.Length, null);
            renderController.InitContentSizeAndPosition();
        }

        private void Awake()
        {
            PoolManager.Instance.CreatePoolIfNotExists(itemPoolName, contentPrefab, poolOptions);
            okayButton.ButtonClicked += Close;
        }

        private void OnDestroy()
        {
            // Skips destroying the pool when no PoolManager instance exists.
            if (PoolManager.HasInstance)
            {
                PoolManager.Instance.DestroyPool(itemPoolName);
            }
        }
    }
}
