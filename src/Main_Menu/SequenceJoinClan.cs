/*
 * Runs the clan-unlock step of the main menu tutorial. JoinClanTutorial registers one sequence for
 * the ClanTapAnywhere checkpoint. SequenceJoinClan highlights the clan button, shows an
 * explanation panel with an arrow pointing at it, then waits on the shared trigger. The button's
 * click listener tears the tutorial UI down and finishes the trigger, which releases the waiting
 * coroutine so it can restore the button's sibling order. The listener removes itself, so only the
 * first click does tutorial work.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Tutorial
{
    public class JoinClanTutorial : TutorialSet
    {
        public JoinClanTutorial(TutorialManager tutorialManager, TutorialSetType set,
            System.Collections.Generic.List<UserAuthentication.TutorialCheckpointData> checkpoints)
            : base(tutorialManager, set, checkpoints)
        {
            // The set owns a single checkpoint, and ValidateSequences runs only after the
            // dictionary is filled.
            sequences = new System.Collections.Generic.Dictionary<TutorialCheckpoint, TutorialSequence>()
            {
                { TutorialCheckpoint.ClanTapAnywhere, new SequenceJoinClan(this) },
            };

            ValidateSequences();
        }
    }

    public class SequenceJoinClan : TutorialSequence
    {
        /// <summary>
        /// Both fields are captured in OnUpdateRoutine and read later by OnClickClanButton, so the
        /// routine must run before any click reaches the handler.
        /// </summary>
        MainMenuDialog mainMenuDialog;
        ClanButton clanButton;

        public SequenceJoinClan(ITutorialEventHandler handler) : base(handler)
        {

        }

        #region TutorialSequence
        public override TutorialCheckpoint Checkpoint { get { return TutorialCheckpoint.ClanTapAnywhere; } }

        protected override void OnStart()
        {
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            trigger.Reset();
            // Expects the main menu to be the top dialog. The assert reports it when some other
            // dialog is on top.
            mainMenuDialog = DialogManager.Instance.GetTopDialog() as MainMenuDialog;
            Debug.Assert(mainMenuDialog != null, "Current showing dialog not MainMenu");
            clanButton = mainMenuDialog.GetClanButton();
            yield return ExplainClanUnlock();
        }

        IEnumerator ExplainClanUnlock()
        {
            // Saved before the highlight is applied, so any reordering done while the button is
            // highlighted is undone once the click releases the trigger.
            int saveIndex = clanButton.transform.GetSiblingIndex();
            clanButton.onClick.AddListener(OnClickClanButton);
            CreateTutorialPanel<MainMenuDialog>();
            SetActiveParentLayoutGroup(clanButton.transform, false);
            HighlightElement(clanButton.transform, true);
            string title = "tutorial/clan/unlock-dialog/title".Get();
            string description = "tutorial/clan/unlock-dialog/message".Get();
            tutorialPanel.ShowInfoPanel(title, description, TutorialPanel.PanelAlignment.Center);
            // Explain
            tutorialPanel.SetArrow(tutorialPanel.FindArrowDummy(clanButton.transform));
            tutorialPanel.SetArrowPointingDirection(TutorialPanel.ArrowPointingDirection.Right);
            yield return trigger;
            clanButton.transform.SetSiblingIndex(saveIndex);
        }

        /// <summary>
        /// Hides the panel, arrow and highlights and detaches itself, so later clicks do no
        /// tutorial work. It finishes the trigger last so that ExplainClanUnlock resumes only after
        /// cleanup.
        /// </summary>
        void OnClickClanButton()
        {
            tutorialPanel.HideInfoPanel();
            tutorialPanel.HideArrow();
            UnHighlightAll();
            tutorialPanel.Disable();
            clanButton.onClick.RemoveListener(OnClickClanButton);
            mainMenuDialog.MoveBackgroundToLowest();
            trigger.Finish();
        }
        #endregion


    }
}
