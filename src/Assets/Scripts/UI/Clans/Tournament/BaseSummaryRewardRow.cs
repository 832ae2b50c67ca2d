/*
 * Gives summary reward rows shared helpers to draw a round's reward and show its tournament score
 * with thousands separators.
 */
using TaltaTix.Hope.Clans.Tournament;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class BaseSummaryRewardRow : BaseRoundRow
    {
        [SerializeField]
        private TournamentRewardDrawer rewardDrawer;
        [SerializeField]
        private Text tournamentScore;

        protected void SetReward(TournamentRewardInfo rewardInfo)
        {
            rewardDrawer.Setup(rewardInfo, false);
        }

        protected void SetTournamentScore(int tournamentScore)
        {
            this.tournamentScore.text = tournamentScore.ToString("N0");
        }
    }
}
