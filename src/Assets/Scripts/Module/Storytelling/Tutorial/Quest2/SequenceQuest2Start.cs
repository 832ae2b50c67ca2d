/*
 * Explains the searching timer on a quest in the second quest tutorial. It waits for the quest
 * dialog to be ready, rebuilding it first on recovery. It takes the element chosen for the
 * searching-time tutorial, waits for its animation, forces the searching display and locks the
 * main button. It then highlights the element and button and shows a localized info panel at the
 * top. Pressing the panel's Next button finishes the trigger; the code then removes the
 * highlights, hides the input blocker, starts the countdown and unlocks the button.
 */
using System.Collections;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Utilities;
using static TaltaTix.Hope.UI.Tutorial.TutorialPanel;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.Tutorial
{
    public class SequenceQuest2Start : TutorialSequence
    {
        public SequenceQuest2Start(ITutorialEventHandler handler) : base(handler) {}
        
        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest2Start;

        protected override void OnStart() {}
        
        protected override IEnumerator OnWaitDialogToDisplayRoutine()
        {
            if(IsRecovery)
            {
                yield return SequenceHelper.RecoverQuestDialog();
            }
            yield return SequenceHelper.WaitUntilQuestDialogInitialized();
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            QuestDialog panel = CreateTutorialPanel<QuestDialog>();
            QuestElement questElement = panel.GetQuestElementForSearchingTimeTutorial();
            // Highlighting starts only after the element's animator has finished its current
            // animation.
            yield return new WaitAnimationEnd(questElement.GetAnimator());
            
            var questMainButton = questElement.GetMainButton().GetComponent<QuestMainButton>();
            Debug.Assert(questMainButton != null, "QuestMainButton cannot be null");

            questElement.ForceToDisplaySearching();
            // The button stays non-interactable while the info panel is shown, so Next is the only
            // way forward.
            questMainButton.interactable = false;
            
            SetActiveParentLayoutGroup(questElement.transform, false);
            HighlightElement(questElement.transform, false);

            
		    // Button highlight is scaled 1.4 times horizontally and 0.95 times vertically, the
		    // same values the quest-1 sequences use.
		    var highlighterOption = new HightlighterOption
		    {
		        HighlighterScaleX = 1.4f,
		        HighlighterScaleY = 0.95f
		    };
            HighlightElement(questMainButton.transform, true, highlighterOption);
            
            tutorialPanel.ShowInfoPanel(LocalizationKeyExtension.Get("tutorial/quest-dialog/searching-quest-title", null, true), 
                LocalizationKeyExtension.Get("tutorial/quest-dialog/searching-quest-info-message", null, true), PanelAlignment.Top);
            
            // Reset before ShowNextButton receives the callback that finishes it.
            trigger.Reset(float.MaxValue);
            tutorialPanel.ShowNextButton(()=>trigger.Finish());
            tutorialPanel.SetArrowAsLastSibling();
            
            yield return trigger;
            
            HideBlackCurtain(true);
            // Layout grouping disabled before the explanation is re-enabled once Next has been
            // pressed.
            SetActiveParentLayoutGroup(questElement.transform, true);
            CleanUp(questElement.transform);
            CleanUp(questMainButton.transform);
            tutorialEventHandler.UIHandler.HideBlockInputObject();
            // The countdown starts only after the explanation and clean-up, just before the button
            // is unlocked again.
            questElement.StartSearchingTimeCountDown();
            
            questMainButton.interactable = true;
            HideBlackCurtain(false);
            tutorialPanel.Disable();
        }
    }
}
