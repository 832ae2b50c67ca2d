/*
 * Provides the shared quest-button tutorial step. Subclasses decide whether an info panel appears
 * and what it says. This base waits for the main menu, highlights the quest button with an
 * enlarged circular highlighter, points an arrow at it, and waits for a click. The click handler
 * clears the highlight and finishes the trigger. The routine then re-enables the dialog layout and
 * detaches the handler.
 */
using System.Collections;
using System.Collections.Generic;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.Tutorial
{
    public abstract class BaseSequenceQuestButtonPress : TutorialSequence
    {
        /// <summary>
        /// A scale of 1.7 on both axes makes the circular highlighter larger than the button
        /// itself.
        /// </summary>
        const float buttonHighLightXScale = 1.7f;
        const float buttonHighlightYScale = 1.7f;

        QuestButton questButton;

        protected BaseSequenceQuestButtonPress(ITutorialEventHandler handler) : base(handler)
        {
        }

        protected abstract bool ShouldDisplayInfoPanel { get; }
        protected abstract string InfoTitle { get; }
        protected abstract string InfoMessage { get; }

        protected override void OnStart()
        {
        }

        protected override IEnumerator OnWaitDialogToDisplayRoutine()
        {
            // Polls every frame until the showing dialog is the main menu, so FindElement later
            // searches the intended screen.
            yield return new WaitUntil(() => tutorialEventHandler.UIHandler.CurrentShowingDialog is MainMenuDialog);
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            MainMenuDialog panel = CreateTutorialPanel<MainMenuDialog>();
            // Layout stays disabled while the button is highlighted and is re-enabled only after
            // the click releases the trigger.
            panel.DisableLayout(true);

            questButton = FindElement<QuestButton>();
            Debug.Assert(questButton != null, "Cannot find quest button");

            HighlightElement(questButton.transform, true, new HightlighterOption()
            {
                HighligherType = HightlighterOption.Type.Circular,
                HighlighterScaleX = buttonHighLightXScale,
                HighlighterScaleY = buttonHighlightYScale,
            });
            if (ShouldDisplayInfoPanel)
            {
                DisplayInfoText(InfoTitle, InfoMessage);
            }

            tutorialPanel.SetArrow(questButton.transform);
            tutorialPanel.SetArrowPointingDirection(TutorialPanel.ArrowPointingDirection.Left);
            // Moved to last sibling so the arrow renders above the highlight.
            tutorialPanel.SetArrowAsLastSibling();

            trigger.Reset();
            // The listener is attached after trigger.Reset, so a click always finishes the trigger
            // that the next line waits on.
            questButton.onClick.AddListener(CleanUp);

            yield return trigger;

            panel.DisableLayout(false);
            questButton.onClick.RemoveListener(CleanUp);
        }

        /// <summary>
        /// Virtual so subclasses can change how the info text is presented.
        /// </summary>
        protected virtual void DisplayInfoText(string title, string message)
        {            
            tutorialPanel.ShowInfoPanel(title, message, TutorialPanel.PanelAlignment.Center);
        }

        void CleanUp()
        {
            CleanUp(questButton.transform, true);
            trigger.Finish();
        }
    }
}
