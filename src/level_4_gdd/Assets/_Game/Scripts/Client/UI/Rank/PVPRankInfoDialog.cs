/*
 * Dialog showing PvP ranks and their rewards. On creation it sets up the icon strip and the title
 * and prebuilds one hidden reward panel per rank, keyed by PVPRank. Each time the selected rank
 * changes, OnSelectedIconChange hides the old panel, shows the one for the new rank and resizes
 * the scroll content to that panel's height. On activation it selects the player's rank; when a
 * rank-up is pending, it selects the pre-battle rank and then animates to the post-battle rank.
 */
using System.Collections.Generic;
using TaltaTix.Dialog;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Rank
{
    public class PVPRankInfoDialog : BaseDialog
    {
        [SerializeField]
        private PrefabPlaceholder topBarPlaceholder;

        [SerializeField]
        private PVPRankIconPanel rankIconPanel;

        [SerializeField]
        private RectTransform rankRewardPanelContent;

        [SerializeField]
        private PVPRankRewardInfoPanel infoPanelPrefab;

        [SerializeField]
        private ScrollRect rewardPanelScrollRect;

        private PVPRankRewardInfoPanel currentPanel;

        /// <summary>
        /// Keyed by the PVPRank passed in; a rank not found here gets a panel built on the spot in
        /// OnSelectedIconChange.
        /// </summary>
        private Dictionary<PVPRank, PVPRankRewardInfoPanel> rankRewardPanelDict = new Dictionary<PVPRank, PVPRankRewardInfoPanel>();

        /// <summary>
        /// Set once and never cleared, so the initial selection runs only on the first activation.
        /// </summary>
        private Coroutine selectCurrentRankingRoutine;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        protected override void OnCreated()
        {
            base.OnCreated();

            // The strip must be initialised before its event is used and before OnActive asks it
            // to select a rank.
            rankIconPanel.Init(this);
            rankIconPanel.SelectedRankChanged += OnSelectedIconChange;

            var topBar = topBarPlaceholder.Instantiate<TopBar>();
            topBar.SetTitle("pvp-rank-info/dialog/title".Get());

            // Init reward panel
            foreach(var rankData in Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.PvpRanks)
            {
                var rewardPanel = Instantiate(infoPanelPrefab, rankRewardPanelContent);
                rewardPanel.Init(rankData);
                // Panels start hidden; only the panel for the selected rank is shown.
                rewardPanel.gameObject.SetActive(false);

                rankRewardPanelDict[rankData] = rewardPanel;
            }
        }

        protected override void OnActive()
        {
            base.OnActive();

            if (selectCurrentRankingRoutine == null)
            {
                // With no rank-up pending, the strip simply lands on the rank from the player's
                // profile.
                if (PlayerManager.Instance.CurrentPlayer.RankUpData == null)
                {
                    selectCurrentRankingRoutine = StartCoroutine(rankIconPanel.SelectPlayerCurrentRanking(
                        PlayerManager.Instance.CurrentPlayer.Profile.GetPVPRank(),
                        OnSelectedIconChange));
                } else
                {
                    selectCurrentRankingRoutine = StartCoroutine(rankIconPanel.SelectPlayerCurrentRanking(
                        PlayerManager.Instance.CurrentPlayer.RankUpData.RankBeforeBattle,
                        rankData =>
                        {
                            OnSelectedIconChange(rankData);

                            // Starts only after the pre-battle rank is shown, so the strip moves
                            // away from it; the panel clears RankUpData once the move ends.
                            rankIconPanel.StartRankUpTransition(PlayerManager.Instance.CurrentPlayer.RankUpData.RankAfterBattle);
                        }));
                }
            }
        }

        protected override void OnClosed()
        {
            base.OnClosed();

            // After closing, strip selections no longer change the reward panels.
            rankIconPanel.SelectedRankChanged -= OnSelectedIconChange;
        }

        private void OnSelectedIconChange(PVPRank rankData)
        {
            if (currentPanel != null)
            {
                currentPanel.gameObject.SetActive(false);
                // Clearing the selection means the panel has no reward selected when it is shown
                // again.
                currentPanel.SelectReward(null);
            }

            if (rankRewardPanelDict.ContainsKey(rankData))
            {
                currentPanel = rankRewardPanelDict[rankData];
                rankRewardPanelDict[rankData].gameObject.SetActive(true);
            } else
            {
                var rewardPanel = Instantiate(infoPanelPrefab, rankRewardPanelContent);
                rewardPanel.Init(rankData);
                rankRewardPanelDict[rankData] = rewardPanel;
                currentPanel = rewardPanel;
            }

            // The content height follows the shown panel's TotalHeight, and 1 scrolls the rewards
            // back to the top.
            rankRewardPanelContent.sizeDelta = new Vector2(rankRewardPanelContent.sizeDelta.x, currentPanel.TotalHeight);
            rewardPanelScrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
