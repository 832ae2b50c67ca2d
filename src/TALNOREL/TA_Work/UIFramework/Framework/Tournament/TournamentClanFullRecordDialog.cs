/*
 * Dialog listing every round of the current tournament for the player's clan. Finished rounds show
 * their results, the first unfinished round shows a live countdown, and later rounds show only
 * their number. Awake creates the row pool, measures the row height and builds the clan badge.
 * Init must follow, since it uses the badge and wires the timer, the close button and the
 * tournament-change event around the first RefreshUI. CreateItem and RemoveItem build and release
 * rows by index, and timerRow tracks the rented row showing the countdown so timer ticks can
 * rewrite its text.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Pooling;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentClanFullRecordDialog : BaseDialog
    {
        private const string itemPoolName = "tournament_result_row";

        [SerializeField, NotNull] private Text clanRecordTitle;
        [SerializeField, NotNull] private Text clanNameText;
        [SerializeField, NotNull] private Text clanRankText;
        [SerializeField, NotNull] private Text clanScoreText;
        [SerializeField, NotNull] private Transform contentPanel;
        [SerializeField, NotNull] private TournamentResultRow resultRowPrefab;
        [SerializeField, NotNull] private HopeButton closeButton;
        [SerializeField, NotNull] private TournamentFullRecordRenderController renderController;
        [SerializeField] private PrefabPlaceholder clanBadgePlaceholder;
        [SerializeField] private PoolOptions poolOptions;

        private ClanBadge clanBadge;
        private ClanData clanData;
        private TournamentDataLiveOps tournamentData;
        /// <summary>
        /// Height of one row, taken from the prefab in Awake; every round row uses it.
        /// </summary>
        private float contentHeight;

        private TournamentRoundResult[] tournamentRoundResults;
        /// <summary>
        /// The rented row currently showing the countdown, or null when that row is not rendered or
        /// the timer has finished.
        /// </summary>
        private TournamentResultRow timerRow;
        private TournamentManager tournamentManager;

        /// <summary>
        /// Advances only from Update and restarts from RefreshUI while rounds remain.
        /// </summary>
        private CountdownTimer roundTimer = new CountdownTimer();

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;


        public void Init(ClanData clanData, TournamentDataLiveOps tournamentData)
        {
            this.clanData = clanData;
            this.tournamentData = tournamentData;
            tournamentManager = ClanSystem.Instance.PlayerClan.TournamentManager;

            // The localized title is a format string that receives the clan name as its argument.
            clanRecordTitle.text = string.Format(LocalizationKeyExtension.Get("tournament/full-record-popup/title", null, true), clanData.Name);
            clanNameText.text = clanData.Name;

            clanBadge.SetData(clanData.Badge);
            clanBadge.ButtonClicked += () => { ClanDialog.Show(clanData.ID); };
            
            roundTimer.TimeUpdated += OnTimerUpdated;
            roundTimer.TimerFinished += OnTimerFinish;
            closeButton.ButtonClicked += Close;
            RefreshUI();
            
            // Subscribed after the first RefreshUI and removed in OnClosed, so tournament updates
            // refresh the dialog only while it is open.
            tournamentManager.CurrentTournamentInfoChanged += OnTournamentInfoChange;
        }
        
        private void OnTournamentInfoChange(ClanTournamentInfo info)
        {
            RefreshUI();
        }

        public RectTransform CreateItem(int index)
        {
            // Example: with 2 finished rounds, index 2 gives round 3 and takes the current-round
            // branch.
            int round = index + 1;
            TournamentResultRow result = PoolManager.Instance.RentObject(itemPoolName, contentPanel) as TournamentResultRow;

            if (index < tournamentRoundResults.Length) // Round with result
            {
                TournamentRoundResult d = tournamentRoundResults[index];
                result.Setup(round, d.RoundResult, d.WinMatches, d.LoseMatches, d.DrawMatches, d.TournamentScore);
            }
            else if (index == tournamentRoundResults.Length) // Current round
            {
                TimeSpan time = tournamentData.GetCurrentRoundTimeRemaining();
                result.SetRound(round);
                result.SetMessage(TimeFormat.Format(time, TimeFormat.Component.Hour, TimeFormat.Component.Second));
                // Remembered so OnTimerUpdated can keep rewriting this row's text.
                timerRow = result;
            }
            else
            {
                // Rounds after the current one get a blank message.
                result.SetRound(round);
                result.SetMessage(String.Empty);
            }

            return result.GetComponent<RectTransform>();
        }

        public void RemoveItem(Pooling.PoolObject item)
        {
            // The reference is cleared before the row goes back to the pool, so timer ticks stop
            // writing into a row that may be rented again for another round.
            if (timerRow == item)
            {
                timerRow = null;
            }

            PoolManager.Instance.ReturnObject(item);
        }

        private void Awake()
        {
            PoolManager.Instance.CreatePoolIfNotExists(itemPoolName, resultRowPrefab, poolOptions);
            contentHeight = resultRowPrefab.GetComponent<RectTransform>().rect.height;
            clanBadge = clanBadgePlaceholder.Instantiate<ClanBadge>();
            // Stretches the badge to fill its placeholder.
            clanBadge.GetComponent<RectTransform>().SetStretchToParent();
        }

        private void OnDestroy()
        {
            renderController.Clear();
        }

        private void RefreshUI()
        {
            tournamentRoundResults = tournamentManager.CurrentTournamentInfo.PlayerClanTournamentRoundResults;

            // Example: 3 results with RoundAmount 5 restart the countdown for round 4. Once all 5
            // rounds have results, the timer is not restarted.
            if (tournamentRoundResults.Length < tournamentData.RoundAmount) // timer no end yet
            {
                roundTimer.StartCountdown(tournamentData.GetCurrentRoundTimeRemaining());
            }

            // Rank is always passed as 0 here, so clanRankText shows 0.
            SetupAndInitContent(tournamentManager.CurrentTournamentInfo, 0);
        }

        private void SetupAndInitContent(ClanTournamentInfo info, int rank)
        {
            clanRankText.text = rank.ToString();
            clanScoreText.text = info.PlayerClanCurrentRoundScore.ToString();

            renderController.Clear();
            // RoundAmount rows of equal height are registered, so unplayed rounds get rows too.
            renderController.AddRowInfo(contentHeight, tournamentData.RoundAmount, null);
            renderController.InitContentSizeAndPosition();
        }

        private void OnTimerUpdated(TimeSpan time)
        {
            if (timerRow != null)
            {
                timerRow.SetMessage(TimeFormat.Format(time, TimeFormat.Component.Hour, TimeFormat.Component.Second));
            }
        }

        /// <summary>
        /// The row keeps its last text; dropping the reference stops further writes to it.
        /// </summary>
        private void OnTimerFinish()
        {
            timerRow = null;
        }

        private void Update()
        {
            // The timer advances only here, so ticks stop while the dialog's object is inactive,
            // because Unity skips Update then.
            roundTimer.UpdateTimer();
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            tournamentManager.CurrentTournamentInfoChanged -= OnTournamentInfoChange;
        }
    }
}
