/*
 * Fills the tournament info dialog. Init writes the localized name, the round count with its start
 * and end dates, and the story. It then appends three topic items, in a fixed order, built from
 * fixed localization keys. Each topic is created from the prefab under contentPanel and resized
 * after its lines are added.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentInfoDialog : BaseDialog
    {
        [SerializeField, NotNull] private Text tournamentName;
        [SerializeField, NotNull] private Text tournamentRoundInfo;
        [SerializeField, NotNull] private Text tournamentStory;
        [SerializeField, NotNull] private TournamentTopicItem topicObjectPrefab;
        [SerializeField, NotNull] private Transform contentPanel;
        [SerializeField, NotNull] private HopeButton closeButton;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        /// <summary>
        /// The round-date format string gets the round amount as {0}, the start date as {1} and the
        /// end date as {2}.
        /// </summary>
        public void Init(TournamentDataLiveOps tournamentData)
        {
            tournamentName.text = tournamentData.LocalizationName.Get();

            string startDateString = TimeFormat.Format(tournamentData.StartDate);
            string endDateString = TimeFormat.Format(tournamentData.GetTournamentEndDate());
            tournamentRoundInfo.text = string.Format(LocalizationKeyExtension.Get("tournament/overview/round-date-format"), tournamentData.RoundAmount, startDateString, endDateString);
            tournamentStory.text = tournamentData.LocalizationStory.Get();

            AddClanTournamentContent();

            AddMatchMakingContent();

            AddBattleMatchMakingContent();

            closeButton.ButtonClicked += Close;
        }

        /// <summary>
        /// The only topic that has body text and no sub-content lines.
        /// </summary>
        private void AddClanTournamentContent()
        {
            string subContentTitle = LocalizationKeyExtension.Get("tournament/info-dialog/what-is-clan-tournament-title");
            string content = LocalizationKeyExtension.Get("tournament/info-dialog/what-is-clan-tournament-message");

            var t = CreateTopic(subContentTitle, content, false);
            t.UpdateContentSize();
        }

        /// <summary>
        /// Adds three sub-content lines in order, then sizes the topic.
        /// </summary>
        private void AddMatchMakingContent()
        {
            string subContentTitle = LocalizationKeyExtension.Get("tournament/info-dialog/clan-match-making-title");

            var t = CreateTopic(subContentTitle);

            t.AddSubContent(LocalizationKeyExtension.Get("tournament/info-dialog/clan-match-making/similar-performance-message"));
            t.AddSubContent(LocalizationKeyExtension.Get("tournament/info-dialog/clan-match-making/compare-score-message"));
            t.AddSubContent(LocalizationKeyExtension.Get("tournament/info-dialog/clan-match-making/total-score-message"));

            // Sizing comes after every AddSubContent call so the topic measures all of its lines.
            t.UpdateContentSize();
        }

        private void AddBattleMatchMakingContent()
        {
            string subContentTitle = LocalizationKeyExtension.Get("tournament/info-dialog/battle-match-making-title");

            var t = CreateTopic(subContentTitle);

            t.AddSubContent(LocalizationKeyExtension.Get("tournament/info-dialog/battle-match-making/match-with-message"));
            t.AddSubContent(LocalizationKeyExtension.Get("tournament/info-dialog/battle-match-making/random-match-message"));

            t.UpdateContentSize();
        }

        /// <summary>
        /// By default this creates a titled topic with no body text that expects sub-content lines.
        /// </summary>
        private TournamentTopicItem CreateTopic(string title, string content = null, bool hasSubContent = true)
        {
            TournamentTopicItem topicGroup = Instantiate(topicObjectPrefab, contentPanel);
            topicGroup.Setup(title, content, hasSubContent);

            return topicGroup;
        }
    }
}
