/*
 * Live scoreboard for the current tournament round, showing both clans' names, badges and scores,
 * plus a bar giving the player clan's share of the combined score. Setup must run before Start,
 * because Start subscribes to the tournament manager that Setup assigns. The board updates
 * whenever the manager reports new tournament info during RoundBattle. It hides itself when the
 * info is missing or does not match the current round.
 */
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament.Overview
{
    public class TournamentOverviewStartedBattle : MonoBehaviour
    {
        [SerializeField]
        [NotNull]
        private Slider battleBar;
        [SerializeField]
        [NotNull]
        private Text playerClanName;
        [SerializeField]
        [NotNull]
        private Text playerClanScore;
        [SerializeField]
        [NotNull]
        private PrefabPlaceholder playerClanBadgePlaceholder;

        [SerializeField]
        [NotNull]
        private Text opponentClanName;
        [SerializeField]
        [NotNull]
        private Text opponentClanScore;
        [SerializeField]
        [NotNull]
        private PrefabPlaceholder opponentClanBadgePlaceholder;

        /// <summary>
        /// These hold the clans last drawn by UpdateUI, and the badge click handlers open dialogs
        /// for them.
        /// </summary>
        private ClanData playerClanData;
        private ClanData opponentClanData;
        private ClanBadge playerClanBadge;
        private ClanBadge opponentClanBadge;
        private TournamentDataLiveOps tournamentData;
        private TournamentManager tournamentManager;

        /// <summary>
        /// This relies on Setup having set tournamentManager and created both badges before the
        /// first frame.
        /// </summary>
        private void Start()
        {
            tournamentManager.CurrentTournamentInfoChanged += OnTournamentInfoChange;
            playerClanBadge.ButtonClicked += ShowPlayerClan;
            opponentClanBadge.ButtonClicked += ShowOpponentClan;
        }

        public void Setup(TournamentDataLiveOps data)
        {
            tournamentManager = ClanSystem.Instance.PlayerClan.TournamentManager;
            // Badges are created only on the first Setup, so later calls reuse them.
            if (playerClanBadge == null)
            {
                SetPlaceholder();
            }

            tournamentData = data;
            if (tournamentManager.CurrentTournamentInfo != null)
            {
                UpdateUI();
            }
            else
            {
                // Without tournament info there is nothing to show, so the board hides itself.
                gameObject.SetActive(false);
            }
        }

        private void OnTournamentInfoChange(ClanTournamentInfo info)
        {
            // Updates outside RoundBattle are ignored, so the board keeps its last state between
            // rounds.
            if (tournamentData.GetTournamentPhase() == TournamentPhase.RoundBattle)
            {
                UpdateUI();
            }
        }

        private void UpdateUI()
        {
            // Visibility follows whether the info matches the current round, so stale results from
            // an earlier round are never drawn.
            gameObject.SetActive(IsLatestRoundInfo());
            if (IsLatestRoundInfo())
            {
                ClanTournamentInfo tournamentInfo = tournamentManager.CurrentTournamentInfo;

                playerClanData = ClanSystem.Instance.PlayerClan.Data;
                opponentClanData = tournamentInfo.OpponentClanData;

                playerClanName.text = playerClanData.Name;
                playerClanScore.text = tournamentInfo.PlayerClanCurrentRoundScore.ToString();
                playerClanBadge.SetData(playerClanData.Badge);

                opponentClanName.text = tournamentInfo.OpponentClanData.Name;
                opponentClanScore.text = tournamentInfo.OpponentClanCurrentRoundScore.ToString();
                opponentClanBadge.SetData(tournamentInfo.OpponentClanData.Badge);

                SetBattleBarProgress(tournamentInfo.PlayerClanCurrentRoundScore, tournamentInfo.OpponentClanCurrentRoundScore);
            }
        }

        private void SetPlaceholder()
        {
            playerClanBadge = playerClanBadgePlaceholder.Instantiate<ClanBadge>();
            opponentClanBadge = opponentClanBadgePlaceholder.Instantiate<ClanBadge>();

            // Each badge fills its placeholder's rect.
            playerClanBadge.GetComponent<RectTransform>().SetStretchToParent();
            opponentClanBadge.GetComponent<RectTransform>().SetStretchToParent();
        }

        /// <summary>
        /// Gives the player's share of the total score. For example, 30 against 10 sets the bar to
        /// 0.75. When both scores are 0, the bar stays centred at 0.5 instead of dividing by zero.
        /// </summary>
        private void SetBattleBarProgress(float playerScore, float enemyScore)
        {
            var total = playerScore + enemyScore;
            var progress = 0.5f;
            if (total > 0)
            {
                progress = playerScore / total;
            }

            battleBar.value = progress;
        }

        private void ShowClan(ClanData clanData)
        {
            ClanDialog.Show(clanData.ID);
        }

        private void ShowPlayerClan()
        {
            ShowClan(playerClanData);
        }

        private void ShowOpponentClan()
        {
            ShowClan(opponentClanData);
        }

        /// <summary>
        /// True when results exist for every finished round and none yet for the current one. For
        /// example, current round 3 with 2 results gives true.
        /// </summary>
        private bool IsLatestRoundInfo()
        {
            return tournamentManager.CurrentTournamentInfo.PlayerClanTournamentRoundResults.Length == tournamentData.GetCurrentRound() - 1;
        }

        /// <summary>
        /// Removes the handlers added in Start, so the manager event does not keep calling a
        /// destroyed board.
        /// </summary>
        private void OnDestroy()
        {
            tournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoChange;
            playerClanBadge.ButtonClicked -= ShowPlayerClan;
            opponentClanBadge.ButtonClicked -= ShowOpponentClan;
        }
    }
}
