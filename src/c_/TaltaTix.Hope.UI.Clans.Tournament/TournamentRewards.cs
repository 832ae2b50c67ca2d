/*
 * Fills the rewards tab of the tournament dialog with three tables: rewards by total round wins at
 * tournament end, rewards per round result and rewards per battle result, plus MVP rows. Init
 * counts the player clan's won rounds first, because the end-reward drawing compares each
 * win-count key against that number to pick what to highlight. Every row is instantiated from one
 * prefab into one of several parents. The content stays invisible, with its size fitter off from
 * Awake, until a coroutine has rebuilt the layout and a frame has ended.
 */
using System;
using System.Collections;
using System.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentRewards : BaseTournamentContent
    {
        [SerializeField, NotNull] private DetailRewardRow rewardRowPrefab;
        [SerializeField, NotNull] private RectTransform parentRewardContent;
        [SerializeField, NotNull] private RectTransform parentRoundEndedContent;
        [SerializeField, NotNull] private RectTransform parentBattleEndedContent;
        [SerializeField, NotNull] private RectTransform parentMvpRewardContent;
        [SerializeField, NotNull] private Text highestRewardTitle;
        [SerializeField, NotNull] private CanvasGroup contentCanvas;
        [SerializeField, NotNull] private RectTransform contentParent;
        [SerializeField, NotNull] private TournamentRewardDrawer highestRewardDrawer;
        [SerializeField, NotNull] private ContentSizeFitter rewardsContentSizeFitter;
        [SerializeField] private int endedRewardLeftPadding;
        [SerializeField, NotNull] private GameObject highestRewardHighlight;
        /// <summary>
        /// Number of rounds the player clan won in the current tournament; it stays 0 when there is
        /// no tournament info, so only a zero-win entry can be highlighted then.
        /// </summary>
        private int currentClanWinCount;

        public override TournamentTabType GetTabType() => TournamentTabType.Rewards;

        public override void Init(TournamentDialog detailDialog)
        {
            base.Init(detailDialog);
            SetCanvasAlpha(0f);
            
            var clan = ClanSystem.Instance.PlayerClan;
            var clanInfo = clan.TournamentManager.CurrentTournamentInfo;
			
            if (clanInfo != null)
                currentClanWinCount = Array.FindAll(clanInfo.PlayerClanTournamentRoundResults, o => o.RoundResult == BattleWinState.Win).Length;
            
            DrawEndedReward();
            DrawRoundEndedReward();
            DrawBattleReward();

            StartCoroutine(ForceUpdateLayout());
        }

        private void Awake()
        {
            rewardsContentSizeFitter.enabled = false;
        }

        private IEnumerator ForceUpdateLayout()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentParent);
            // The size fitter turned off in Awake is only switched on after the forced rebuild and
            // the end of the current frame, and the content becomes visible at the same moment.
            yield return new WaitForEndOfFrame();
            rewardsContentSizeFitter.enabled = true;
            SetCanvasAlpha(1);
        }

        private void SetCanvasAlpha(float value)
        {
            contentCanvas.alpha = value;
        }

        private void DrawEndedReward()
        {
            var sortedReward = detailDialog.TournamentData.GetTournamentEndReward()
                .OrderByDescending(x => x.Key);
            // Expects at least one end reward, since First throws on an empty sequence; with
            // descending order this is the largest win count, e.g. keys 1, 3 and 5 give 5.
            var highestWinCount = sortedReward.First().Key;

            foreach (var reward in sortedReward)
            {
                // highest
                if (reward.Key >= highestWinCount)
                {
                    // Only entries equal to the first key reach this branch, and they go to the
                    // separate highest-reward drawer instead of a row. With keys 5, 3, 1 and 3
                    // clan wins, 5 is drawn here unhighlighted and the row for 3 below is
                    // highlighted.
                    highestRewardTitle.text = string.Format(LocalizationKeyExtension.Get("tournament/common/win-rewards"), highestWinCount);
                    highestRewardDrawer.Setup(reward.Value, false);
                    highestRewardHighlight.gameObject.SetActive(highestWinCount == currentClanWinCount);
                    continue;
                }

                var key = reward.Key;
                var value = reward.Value;
                var rewardRow = CreateRewardRow(parentRewardContent);
                rewardRow.ShowWinCount(key);
                rewardRow.SetReward(value);
                rewardRow.SetHighlight(key == currentClanWinCount);
            }

            // The MVP row gets an empty reward dictionary together with the tournament's MVP
            // multiplier.
            var mvpRow = CreateRewardRow(parentMvpRewardContent);
            mvpRow.ShowMVP();
            mvpRow.SetReward(new System.Collections.Generic.Dictionary<string, int>(), detailDialog.TournamentData.MVPRewardMultiplier, 0, true);
        }

        private void DrawRoundEndedReward()
        {
            var reward = detailDialog.TournamentData.GetRoundResultReward();

            foreach (var r in reward)
            {
                var winState = r.Key;
                var rewardInfo = r.Value;
                var rewardRow = CreateRewardRow(parentRoundEndedContent);
                rewardRow.ShowWinState(winState);
                rewardRow.SetReward(rewardInfo);
                rewardRow.RewardDrawer.SetLeftPadding(endedRewardLeftPadding);
            }
            
            // Added after the loop, so the MVP row is the last row under the round-ended parent.
            var mvpRow = CreateRewardRow(parentRoundEndedContent);
            mvpRow.ShowMVP();
            mvpRow.SetReward(new System.Collections.Generic.Dictionary<string, int>(), detailDialog.TournamentData.MVPRewardMultiplier, 0, true);
        }

        private void DrawBattleReward()
        {
            var reward = detailDialog.TournamentData.GetBattleResultReward();

            foreach (var r in reward)
            {
                var winState = r.Key;
                var rewardAmount = r.Value;
                var rewardRow = CreateRewardRow(parentBattleEndedContent);
                rewardRow.ShowWinState(winState);
                // Casting null gives it a type so the overload taking a dictionary is chosen; the
                // battle reward amount goes where the MVP rows pass the multiplier.
                rewardRow.SetReward((System.Collections.Generic.Dictionary<string, int>)null, rewardAmount, 0, false);
                rewardRow.RewardDrawer.SetLeftPadding(endedRewardLeftPadding);
            }
        }

        private DetailRewardRow CreateRewardRow(Transform parent)
        {
            var rewardRow = Instantiate(rewardRowPrefab);
            // Passing false keeps the prefab's local position, scale and anchors instead of
            // preserving its world position.
            rewardRow.transform.SetParent(parent, false);
            return rewardRow;
        }
    }
}
