/*
 * Builds the dialog shown after a tournament round ends: the tournament name, the round counter,
 * the round's win state, an optional MVP panel, and the score and badge of the player clan and its
 * opponent. Init reads only the last entry of the round results, so that entry must be the round
 * just finished. The badge and win-state views are created from placeholders inside Init, and the
 * OK button wired in Awake closes the dialog.
 */
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentRoundEndedResult : BaseDialog
    {
        [SerializeField, NotNull] Text tournamentNameText;
        [SerializeField, NotNull] Text roundText;
        [SerializeField, NotNull] PrefabPlaceholder battleResultHolder;
        [SerializeField, NotNull] PrefabPlaceholder mvpPanelHolder;
        [SerializeField, NotNull] Common.HopeButton okButton;

        [Header("Player Information")]
        [SerializeField, NotNull] Text playerClanNameText;
        [SerializeField, NotNull] Text playerClanScore;
        [SerializeField, NotNull] PrefabPlaceholder playerClanBadgeHolder;

        [Header("Opponent Information")]
        [SerializeField, NotNull] Text opponentClanNameText;
        [SerializeField, NotNull] Text opponentClanScore;
        [SerializeField, NotNull] PrefabPlaceholder opponentClanBadgeHolder;

        BattleWinStateHolder winState;
        SummaryMVPEndedRow mvpRow;
        ClanBadge playerClandBadge;
        ClanBadge opponentClanBadge;
        TournamentClanResultData opponentClan;
        public override DialogLayer GetDialogLayer => DialogLayer.Normal;
        public void Init(ClanTournamentInfo infoData)
        {
            winState = battleResultHolder.Instantiate<BattleWinStateHolder>();
            playerClandBadge = playerClanBadgeHolder.Instantiate<ClanBadge>();
            opponentClanBadge = opponentClanBadgeHolder.Instantiate<ClanBadge>();

            var tournamentData = ClanSystem.Instance.PlayerClan.TournamentManager.GetCurrentTournamentData();

            // Last throws on an empty array, so at least one round result is required; the assert
            // below catches a null entry.
            var roundResult = infoData.PlayerClanTournamentRoundResults.Last();
            Debug.Assert(roundResult != null, "Round result should not be null");

            tournamentNameText.text = LocalizationKeyExtension.Get(tournamentData.LocalizationName);
            // The counter is the number of round results over the configured round amount, e.g.
            // three results in a five-round tournament show 3/5 after the localized round label.
            roundText.text = $"{LocalizationKeyExtension.Get("tournament/round")} {infoData.PlayerClanTournamentRoundResults.Length}/{tournamentData.RoundAmount}";
            winState.Setup(roundResult.RoundResult);
            winState.SetTextStyle("Super Big");
            winState.SetStretchToParent();

            // Without an MVP the whole placeholder is hidden instead of instantiating a row.
            if (roundResult.MVP != null)
            {
                mvpRow = mvpPanelHolder.Instantiate<SummaryMVPEndedRow>();
                mvpRow.GetComponent<RectTransform>().SetStretchToParent();
                mvpRow.SetActive(true);
                mvpRow.Setup(roundResult.MVP);
                mvpRow.SetShowBackground(false);
                mvpRow.SetShowBotomLine(false);
            }
            else
            {
                mvpPanelHolder.gameObject.SetActive(false);
            }

            var playerClanData = ClanSystem.Instance.PlayerClan.Data;

            //Player Information
            playerClandBadge.SetData(playerClanData.Badge);
            playerClandBadge.GetComponent<RectTransform>().SetStretchToParent();
            playerClanNameText.text = playerClanData.Name;
            // The N0 format adds group separators and no decimals, so 12345 shows as 12,345 under
            // an English culture.
            playerClanScore.text = roundResult.TournamentScore.ToString("N0");

            // The opponent's score comes from its own clan data, while the player's score comes
            // from the round result.
            opponentClan = roundResult.OpponentClanData;

            //Opponent Information
            opponentClanBadge.SetData(opponentClan.ClanBadge);
            opponentClanBadge.GetComponent<RectTransform>().SetStretchToParent();
            opponentClanNameText.text = opponentClan.ClanName;
            opponentClanScore.text = opponentClan.TournamentScore.ToString("N0");
        }

        void Awake()
        {
            // Subscribed once in Awake rather than in Init, so repeated Init calls do not add
            // extra close handlers.
            okButton.ButtonClicked += OnClickOkButton;
        }

        void OnClickOkButton()
        {
            Close();
        }
    }
}
