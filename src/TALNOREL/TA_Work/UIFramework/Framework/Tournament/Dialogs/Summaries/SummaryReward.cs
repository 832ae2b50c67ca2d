/*
 * Shows the player clan's rewards per round. Once the tournament has ended, it adds a totals row
 * that is registered as the render controller's static row. The totals row is built once in Awake
 * from a placeholder and kept hidden. SetupTournamentInfo either registers, shows and fills it, or
 * passes null and hides it. OnCreateItem shifts indices down by one in the ended case, so pooled
 * rows still read round results from index zero.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class SummaryReward : BaseSummarySubContent
    {
        [SerializeField, NotNull] private SummaryRewardRow rowPrefab;
        [SerializeField, NotNull] private PrefabPlaceholder rowEndedPlaceholder;

        /// <summary>
        /// Built once in Awake and reused across setups; it is only shown while the tournament has
        /// ended.
        /// </summary>
        private SummaryRewardEndedRow rowEnded;

        protected override string GetPoolName()
        {
            return "summary_reward_row";
        }

        protected override float GetRowHeight()
        {
            return rowPrefab.GetComponent<RectTransform>().rect.height;
        }

        private void Awake()
        {
            rowEnded = rowEndedPlaceholder.Instantiate<SummaryRewardEndedRow>();
            rowEnded.gameObject.SetActive(false);
            PoolManager.Instance.CreatePoolIfNotExists(GetPoolName(), rowPrefab, poolOptions);
        }

        public override void SetupTournamentInfo(ClanTournamentInfo info)
        {
            base.SetupTournamentInfo(info);
            if (isTournamentEnded)
            {
                SetupRenderController(rowEnded.GetComponent<RectTransform>());

                rowEnded.SetActive(true);

                // Example: results Win, Lose, Win with scores 10, 3, 12 give totalWin 2 and score
                // 25. The end reward is then looked up with 2 as the index.
                int totalWin = 0;
                int score = 0;
                foreach (var d in tournamentInfo.PlayerClanTournamentRoundResults)
                {
                    score += d.TournamentScore;
                    if (d.RoundResult == BattleWinState.Win)
                    {
                        totalWin++;
                    }
                }

                rowEnded.Setup(totalWin, tournamentData.GetTournamentEndReward()[totalWin], score);
            }
            else
            {
                SetupRenderController(null);
                rowEnded.SetActive(false);
            }
        }
        
        public override RectTransform OnCreateItem(int index)
        {
            if (isTournamentEnded)
            {
                // The static totals row takes index 0, so list index 1 maps to round result 0.
                index -= 1;
            }

            return base.OnCreateItem(index);
        }

        protected override void SetupRowWithData(BaseRoundRow item, int index)
        {
            SummaryRewardRow row = item as SummaryRewardRow;
            var winState = tournamentInfo.PlayerClanTournamentRoundResults[index].RoundResult;
            // The per-round reward is looked up by the round's win state, not by its round number.
            TournamentRewardInfo rewardConfig = tournamentData.GetRoundResultReward()[winState];
            int roundScore = tournamentInfo.PlayerClanTournamentRoundResults[index].TournamentScore;
            // Round is 1-based: result index 0 is shown as round 1.
            row.Setup(index + 1, winState, rewardConfig, roundScore);
        }

        protected override BaseRoundRow CreateRoundRow()
        {
            return PoolManager.Instance.RentObject(GetPoolName(), null) as SummaryRewardRow;
        }
    }
}
