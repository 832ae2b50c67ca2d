/*
 * Draws attention to the tournament button on the main menu once tournaments unlock. The routine
 * takes the top dialog as the main menu. ExplainTournamentUnlock then builds the panel, highlights
 * the button, and shows a centered title and message with a right-pointing arrow. The click
 * handler tears down the panel pieces and finishes the trigger, and only then is the button's
 * sibling index restored.
 */
namespace TaltaTix.Hope.Tutorial
{
    using System.Collections;
    using TaltaTix.Dialog;
    using TaltaTix.Hope.UI.Clans.Tournament;
    using TaltaTix.Hope.UI.MainMenu;
    using TaltaTix.Hope.UI.Tutorial;
    using TaltaTix.Utilities;
    using UnityEngine;

    /// <summary>
    /// Highlight join tournament button.
    /// </summary>
    public class SequenceJoinTournament : TutorialSequence
    {
        private MainMenuDialog mainMenuDialog;
        private TournamentButton tournamentButton;

        public SequenceJoinTournament(ITutorialEventHandler handler) : base(handler) { }

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.TournamentTapAnywhere;

        protected override void OnStart() { }

        protected override IEnumerator OnUpdateRoutine()
        {
            trigger.Reset();

            // Nothing waits here, so the main menu must already be the top dialog when this
            // sequence starts.
            mainMenuDialog = DialogManager.Instance.GetTopDialog() as MainMenuDialog;
            Debug.Assert(mainMenuDialog != null, "Current showing dialog not MainMenu");
            tournamentButton = mainMenuDialog.GetTournamentButton();

            yield return ExplainTournamentUnlock();
        }

        private IEnumerator ExplainTournamentUnlock()
        {
            // Recorded before the panel and highlight are set up.
            int saveIndex = tournamentButton.transform.GetSiblingIndex();
            tournamentButton.onClick.AddListener(OnClickTournamentButton);

            CreateTutorialPanel<MainMenuDialog>();
            SetActiveParentLayoutGroup(tournamentButton.transform, false);
            HighlightElement(tournamentButton.transform, true);

            string title = "tutorial/tournament/unlock-dialog/title".Get();
            string description = "tutorial/tournament/unlock-dialog/message".Get();
            tutorialPanel.ShowInfoPanel(title, description, TutorialPanel.PanelAlignment.Center);
            tutorialPanel.SetArrow(tutorialPanel.FindArrowDummy(tournamentButton.transform));
            tutorialPanel.SetArrowPointingDirection(TutorialPanel.ArrowPointingDirection.Right);

            yield return trigger;

            // Runs only after OnClickTournamentButton has finished the trigger; it returns the
            // button to the slot it held before highlighting.
            tournamentButton.transform.SetSiblingIndex(saveIndex);
        }

        /// <summary>
        /// Hides the info panel and arrow, removes the highlights and disables the panel itself
        /// instead of calling CleanUpAll. It finishes the trigger last, so the resumed routine sees
        /// the screen already torn down.
        /// </summary>
        private void OnClickTournamentButton()
        {
            tutorialPanel.HideInfoPanel();
            tutorialPanel.HideArrow();
            UnHighlightAll();
            tutorialPanel.Disable();

            tournamentButton.onClick.RemoveListener(OnClickTournamentButton);
            mainMenuDialog.MoveBackgroundToLowest();
            trigger.Finish();
        }
    }
}
