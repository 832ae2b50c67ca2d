/*
 * Summary tab listing each round's MVP, built on the pooled round list from the base class. When
 * the tournament has ended, a separate row for the whole tournament's MVP is pinned above the
 * round rows as a static row. The round indices are shifted down by one so they still line up with
 * round data. Each round row shows the MVP details only when the MVP belongs to the current
 * player's clan. Otherwise it shows a message.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Dialog;
using TaltaTix.Pooling;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class SummaryMVP : BaseSummarySubContent
    {
        [SerializeField]
        [NotNull]
        private SummaryMVPRow rowPrefab;
        [SerializeField]
        [NotNull]
        private PrefabPlaceholder rowEndedPlaceholder;

        private SummaryMVPEndedRow rowEnded;

        protected override string GetPoolName()
        {
            return "summary_mvp_row";
        }

        protected override float GetRowHeight()
        {
            // All round rows share the prefab's height. The render controller relies on this for
            // its uniform-row layout.
            return rowPrefab.GetComponent<RectTransform>().rect.height;
        }

        /// <summary>
        /// The ended row is created once and hidden. The pool is created only if no pool with this
        /// name exists yet.
        /// </summary>
        private void Awake()
        {
            rowEnded = rowEndedPlaceholder.Instantiate<SummaryMVPEndedRow>();
            rowEnded.gameObject.SetActive(false);
            PoolManager.Instance.CreatePoolIfNotExists(GetPoolName(), rowPrefab, poolOptions);
        }

        public override void SetupTournamentInfo(ClanTournamentInfo info)
        {
            base.SetupTournamentInfo(info);

            // The ended MVP row takes up the first list slot as a static top row, and the round
            // rows follow it.
            if (isTournamentEnded)
            {
                SetupRenderController(rowEnded.GetComponent<RectTransform>());
                rowEnded.SetActive(true);
                rowEnded.Setup(GetTournamentEndedMVP());
            }
            else
            {
                SetupRenderController();
                rowEnded.SetActive(false);
            }
        }

        public override RectTransform OnCreateItem(int index)
        {
            // With the static top row present, list index 1 corresponds to round index 0, so the
            // index is shifted before the base maps it to a round.
            if (isTournamentEnded)
            {
                index--;
            }
            return base.OnCreateItem(index);
        }

        protected override void SetupRowWithData(BaseRoundRow item, int index)
        {
            SummaryMVPRow row = item as SummaryMVPRow;
            TournamentRoundResult tournamentRoundResult = tournamentInfo.PlayerClanTournamentRoundResults[index];

            // A round with no MVP, an MVP from the player's clan, and an MVP from the opponent
            // clan each get a different display.
            if (tournamentRoundResult.MVP == null)
            {
                row.SetMessage("tournament/summary/no-round-mvp".Get());
            }
            else if (tournamentRoundResult.MVP.ClanID == PlayerManagement.CurrentPlayer.Profile.ClanID)
            {
                row.Setup(tournamentRoundResult.MVP);
            }
            else
            {
                row.SetMessage("tournament/summary/mvp/opponent-clan-earned-mvp".Get());
            }
            // This sets the same one-based round number that the base OnCreateItem sets after this
            // call.
            row.SetRound(index + 1);
        }

        protected override BaseRoundRow CreateRoundRow()
        {
            return PoolManager.Instance.RentObject(GetPoolName()) as SummaryMVPRow;
        }

        private MVPInfo GetTournamentEndedMVP()
        {
            // The assert reports a missing ended MVP in the log, but the value is still returned.
            UnityEngine.Debug.Assert(tournamentInfo.TournamentEndedMVP != null, "Tournament ended without MVP player");
            return tournamentInfo.TournamentEndedMVP;
        }
    }
}
