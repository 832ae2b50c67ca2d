/*
 * Dialog ranking the members of the player's clan and of the opposing clan by tournament score,
 * with one tab per clan. Awake creates the row pool, hooks each tab toggle and the close button,
 * then calls Init. Init reads the current tournament, sorts both member lists by descending score
 * once, and registers rows for the active tab. Switching tabs clears the render controller and
 * registers the row count of the chosen list. CreateItem rents a pooled row per index and frames
 * the row of the local player.
 */
using System;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentContributionDialog : BaseDialog
    {
        private const string itemPoolName = "player_score_row_item";

        [SerializeField] private PoolOptions poolOptions;
        [SerializeField, NotNull] private Text playerClanName;
        [SerializeField, NotNull] private Text enemyClanName;
        [SerializeField, NotNull] private Transform contentPanel;

        [SerializeField, NotNull] private TournamentContributionTab[] contributionToggles;

        [SerializeField, NotNull] private TournamentPlayerScoreRowItem contentPrefab;
        [SerializeField, NotNull] private TournamentContributionRenderController renderController;
        /// <summary>
        /// Height used for every row; the inspector value overrides the default 180.
        /// </summary>
        [SerializeField] private float contentHeight = 180;
        [SerializeField, NotNull] private HopeButton closeButton;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        /// <summary>
        /// The dialog opens on the player's clan tab.
        /// </summary>
        private ContributionTab currentTabType = ContributionTab.PlayerClan;
        private ClanMemberContributeData[] rankedPlayerClanContributes;
        private ClanMemberContributeData[] rankedOpponentClanContributes;

        public enum ContributionTab
        {
            PlayerClan,
            EnemyClan
        }

        public RectTransform CreateItem(int index)
        {
            TournamentPlayerScoreRowItem item = PoolManager.Instance.RentObject(itemPoolName, contentPanel) as TournamentPlayerScoreRowItem;

            ClanMemberContributeData[] memberData = null;
            if (currentTabType == ContributionTab.PlayerClan)
            {
                memberData = rankedPlayerClanContributes;
            }
            else if (currentTabType == ContributionTab.EnemyClan)
            {
                memberData = rankedOpponentClanContributes;
            }
            
            //In case memberData in current tab is NULL
            Debug.Assert(memberData != null, $"Member data cannot be null. Contribution type {currentTabType.ToString()}");

            // Index 0 is the top scorer and is shown as rank 1.
            var member = memberData[index];

            bool isPlayer = member.PlayerID == CurrentPlayer.Player.Profile.PlayerId;
            item.Init(member, index + 1);
            // Called with false as well as true, so a recycled pooled row loses a frame left from
            // an earlier member.
            item.SetCurrentFrame(isPlayer);

            return item.GetComponent<RectTransform>();
        }

        public void RemoveItem(PoolObject item)
        {
            PoolManager.Instance.ReturnObject(item);
        }

        private void Awake()
        {
            PoolManager.Instance.CreatePoolIfNotExists(itemPoolName, contentPrefab, poolOptions);

            foreach (var contributionToggle in contributionToggles)
            {
                contributionToggle.TabChanged += OnTabTypeChanged;
            }

            closeButton.ButtonClicked += Close;

            // Init runs from Awake, so the dialog reads the current tournament as soon as it is
            // created.
            Init();
        }

        private void Init()
        {
            var tournamentInfo = ClanSystem.Instance.PlayerClan.TournamentManager.CurrentTournamentInfo;
            var playerClan = ClanSystem.Instance.PlayerClan.Data;
            var opponentClan = tournamentInfo.OpponentClanData;

            playerClanName.text = playerClan.Name;
            enemyClanName.text = opponentClan.Name;

            // OrderByDescending is a stable sort: scores 5, 9, 5 become 9, then the two 5s in
            // their source order, ranked 1, 2, 3.
            rankedPlayerClanContributes = tournamentInfo.PlayerClanContributes
                .OrderByDescending(o => o.TournamentScore).ToArray();
            rankedOpponentClanContributes = tournamentInfo.OpponentClanContributes
                .OrderByDescending(o => o.TournamentScore).ToArray();

            UpdateItemsWithTabType(currentTabType);
        }

        private void UpdateItemsWithTabType(ContributionTab tabType)
        {
            // Clear runs before AddRowInfo, so the previous tab's rows are replaced, not appended
            // to.
            renderController.Clear();

            if (currentTabType == ContributionTab.PlayerClan)
            {
                renderController.AddRowInfo(contentHeight, rankedPlayerClanContributes.Count(), null);
            }
            else if (currentTabType == ContributionTab.EnemyClan)
            {
                renderController.AddRowInfo(contentHeight, rankedOpponentClanContributes.Count(), null);
            }

            renderController.InitContentSizeAndPosition();
        }

        private void OnTabTypeChanged(ContributionTab type)
        {
            // Reselecting the tab already shown does nothing, which avoids a needless rebuild.
            if (currentTabType != type)
            {
                currentTabType = type;
                UpdateItemsWithTabType(currentTabType);
            }
        }

        private void OnDestroy()
        {
            renderController.Clear();
        }
    }
}
