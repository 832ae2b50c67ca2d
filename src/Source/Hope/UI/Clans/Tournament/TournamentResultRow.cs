/*
 * Fills one round row of a tournament result list. It hides the base message area, shows the
 * content area, and writes the round number, the win state badge, the win, loss and draw counts
 * and the tournament score.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Localization;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentResultRow : BaseRoundRow
    {
        [SerializeField] private BattleWinStateHolder battleWinStateHolder;
        [SerializeField] private Text roundText;
        [SerializeField] private Text winAmount;
        [SerializeField] private Text loseAmount;
        [SerializeField] private Text drawAmount;
        [SerializeField] private Text tournamentScore;

        [SerializeField] private Color InactiveColor;
        [SerializeField] private Color roundActiveColor;
        [SerializeField] private Color numberActiveColor;

        public void Setup(int round, BattleWinState winState, int win, int lose, int draw, int tournamentScore)
        {
            messageRoot.gameObject.SetActive(false);
            contentRoot.gameObject.SetActive(true);

            // N0 formats with group separators and no decimals, so 1234 becomes 1,234 under a
            // culture that groups with commas.
            roundNumber.text = round.ToString("N0");
            battleWinStateHolder.Setup(winState);

            winAmount.text = win.ToString("N0");
            loseAmount.text = lose.ToString("N0");
            drawAmount.text = draw.ToString("N0");
            this.tournamentScore.text = tournamentScore.ToString("N0");
        }
    }
}
