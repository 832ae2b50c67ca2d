/*
 * Per-round reward row. Setup hides the message area and shows the content area, then fills the
 * round number, the win-state display, the reward and the round score. SummaryReward passes a
 * 1-based round and a reward chosen by win state.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class SummaryRewardRow : BaseSummaryRewardRow
    {
        [SerializeField] private Common.BattleWinStateHolder battleWinStateHolder;

        public void Setup(int round, BattleWinState winState, TournamentRewardInfo rewardInfo, int tournamentScore)
        {
            messageRoot.gameObject.SetActive(false);
            contentRoot.gameObject.SetActive(true);

            SetRound(round);
            battleWinStateHolder.Setup(winState);
            SetReward(rewardInfo);
            SetTournamentScore(tournamentScore);
        }
    }
}
