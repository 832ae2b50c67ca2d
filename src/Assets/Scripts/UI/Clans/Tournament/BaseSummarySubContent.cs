/*
 * Base class for the scrolling per-round lists in the tournament summary, with one pooled row per
 * round. Subclasses supply the pool name, row height, row creation and data binding. The render
 * controller calls OnCreateItem and OnRemoveItem as rows scroll into and out of view. OnCreateItem
 * decides, from the tournament phase and the current round, whether a row shows result data, a
 * status message or a countdown. CountdownUpdate then rewrites the message on whichever row was
 * picked as the countdown row. Init must run before any rows are created, because every row
 * decision reads tournamentData and tournamentInfo.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public abstract class BaseSummarySubContent : MonoBehaviour
    {
        [SerializeField]
        [NotNull]
        protected Transform contentParent;
        [SerializeField]
        protected PoolOptions poolOptions;
        [SerializeField]
        [NotNull]
        protected TournamentSummaryRenderController renderController;

        protected ClanTournamentInfo tournamentInfo;
        protected TournamentDataLiveOps tournamentData;
        protected bool isTournamentEnded;
        /// <summary>
        /// The one visible row that receives countdown text. It is null when no such row is on
        /// screen.
        /// </summary>
        protected BaseRoundRow countdownRow;

        protected abstract string GetPoolName();
        protected abstract float GetRowHeight();
        protected abstract void SetupRowWithData(BaseRoundRow item, int index);
        protected abstract BaseRoundRow CreateRoundRow();

        public virtual void Init(TournamentDataLiveOps tournamentData, ClanTournamentInfo info)
        {
            this.tournamentData = tournamentData;
            SetupTournamentInfo(info);
        }

        public virtual void SetupTournamentInfo(ClanTournamentInfo info)
        {
            tournamentInfo = info;
            // Cached so subclasses can switch their layout when the tournament has ended.
            isTournamentEnded = tournamentData.GetTournamentPhase() == TournamentPhase.TournamentEnd;
        }

        /// <summary>
        /// Does nothing unless a countdown row is visible. Before the start date or during round
        /// processing it shows time until the next round starts. During a battle it shows time
        /// until the round ends. In any other phase the row's text is left unchanged. The time is
        /// formatted from hours down to seconds.
        /// </summary>
        public virtual void CountdownUpdate(System.TimeSpan time)
        {
            if (countdownRow != null)
            {
                if (TaltaTix.Backend.BackendService.Instance.ServerDateTime < tournamentData.StartDate || tournamentData.GetTournamentPhase() == TournamentPhase.RoundProcessing)
                {
                    countdownRow.SetMessage(string.Format("tournament/summary/row-item/round-start-countdown".Get(), TimeFormat.Format(time, TimeFormat.Component.Hour, TimeFormat.Component.Second)));
                }
                else if (tournamentData.GetTournamentPhase() == TournamentPhase.RoundBattle)
                {
                    countdownRow.SetMessage(string.Format("tournament/summary/row-item/round-end-countdown".Get(), TimeFormat.Format(time, TimeFormat.Component.Hour, TimeFormat.Component.Second)));
                }
            }
        }

        /// <summary>
        /// Maps a zero-based row index to a round. For example, in RoundBattle with current round
        /// 3, playingRoundIndex is 2. If two results exist, rows 0 and 1 get data, row 2 becomes
        /// the countdown and rows 3 and up stay blank. In RoundProcessing with current round 2 and
        /// one result, row 0 gets data, row 1 shows "in processing" and row 2 becomes the
        /// countdown.
        /// </summary>
        public virtual RectTransform OnCreateItem(int index)
        {
            var row = CreateRoundRow();
            TournamentPhase phase = tournamentData.GetTournamentPhase();
            // In these pre-tournament phases only the first row carries the countdown to the
            // tournament start.
            bool isWaragainstRoundPhase = phase == TournamentPhase.Registration || phase == TournamentPhase.WaitingRegistration || phase == TournamentPhase.WaitingTournament;
            int playingRoundIndex = tournamentData.GetCurrentRound() - 1;
            // Pooled rows may still carry text from their previous use, so the message is reset
            // first.
            row.SetMessage(string.Empty);

            if (isWaragainstRoundPhase && index == 0)
            {
                countdownRow = row;
            }
            else if (index <= playingRoundIndex)
            {
                // Result data exists only for rounds the server has already returned.
                if (index <= tournamentInfo.PlayerClanTournamentRoundResults.Length - 1)
                {
                    SetupRowWithData(row, index);
                }
                else if (index == playingRoundIndex && phase == TournamentPhase.RoundBattle)
                {
                    countdownRow = row;
                }
                else
                {
                    row.SetMessage(LocalizationKeyExtension.Get("tournament/data-in-processing"));
                }
            }
            else if (phase == TournamentPhase.RoundProcessing && index == playingRoundIndex + 1)
            {
                countdownRow = row;
            }
            else if (index > playingRoundIndex)
            {
                row.SetMessage(string.Empty);
            }
            else
            {
                Debug.LogAssertion(string.Format("Missing handle case at index [ {0} ]", index));
            }
            // Round numbers shown to the player are one-based.
            row.SetRound(index + 1);
            row.transform.SetParent(contentParent, false);

            return row.GetComponent<RectTransform>();
        }

        /// <summary>
        /// Clears the countdown reference when its row goes back to the pool, so countdown text is
        /// not written into a recycled row.
        /// </summary>
        public virtual void OnRemoveItem(PoolObject item)
        {
            PoolManager.Instance.ReturnObject(item);
            if (countdownRow == item)
            {
                countdownRow = null;
            }
        }

        /// <summary>
        /// Rebuilds the list layout. An optional static row sits above the rounds, followed by one
        /// uniform-height row for every round in the tournament, and then the content size is
        /// recalculated.
        /// </summary>
        protected virtual void SetupRenderController(RectTransform topRow = null)
        {
            renderController.Clear();
            int itemCount = tournamentData.RoundAmount;
            if (topRow != null)
            {
                renderController.AddStaticRow(topRow);
            }
            renderController.AddRowInfo(GetRowHeight(), itemCount);
            renderController.InitContentSizeAndPosition();
        }

        protected virtual void OnDestroy()
        {
            // The pool is destroyed only when a PoolManager instance exists.
            if (PoolManager.HasInstance)
            {
                PoolManager.Instance.DestroyPool(GetPoolName());
            }
        }
    }
}
