/*
 * Totals row shown when a tournament has ended. Setup writes the win count with "N0" grouping
 * (1234 becomes 1,234 in an English culture), then sets the reward and total score through base
 * setters. Round and message setters only log an assertion.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class SummaryRewardEndedRow : BaseSummaryRewardRow
    {
        [SerializeField] private Text totalWinText;

        public void Setup(int totalWin, TournamentRewardInfo rewardInfo, int tournamentScore)
        {
            totalWinText.text = totalWin.ToString("N0");
            SetReward(rewardInfo);
            SetTournamentScore(tournamentScore);
        }

        public override void SetRound(int round)
        {
            Debug.LogAssertion("Summary mvp ended row not support set round by design");
        }

        public override void SetMessage(string message)
        {
            Debug.LogAssertion("Summary mvp ended row not support set message by design");
        }
    }
}
