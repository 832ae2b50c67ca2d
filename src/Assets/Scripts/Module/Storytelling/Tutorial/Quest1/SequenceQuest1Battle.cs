/*
 * Runs the first quest-battle tutorial step. It waits for the quest dialog to initialize,
 * rebuilding it first on recovery. It then isolates the quest element in slot 0, highlights the
 * element and its main button, points the arrow at that button, and waits for a click. The click
 * listener clears both highlights and finishes the trigger that OnUpdateRoutine is waiting on.
 * After that, the element's buttons are re-enabled.
 */
using System.Collections;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.Tutorial
{
	public class SequenceQuest1Battle : TutorialSequence
	{
		/// <summary>
		/// Slot whose quest element the tutorial points at; 0 selects the first slot of the quest
		/// dialog.
		/// </summary>
		private const int slotID = 0;

		public SequenceQuest1Battle(ITutorialEventHandler handler) : base(handler) {}

		public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1StartBattle;

		protected override void OnStart() {}

		protected override IEnumerator OnWaitDialogToDisplayRoutine()
		{
            // On recovery the quest dialog is rebuilt before the wait for its initialization.
            if(IsRecovery)
            {
                yield return SequenceHelper.RecoverQuestDialog();
            }
            yield return SequenceHelper.WaitUntilQuestDialogInitialized();
		}

		protected override IEnumerator OnUpdateRoutine()
		{
			yield return SequenceHelper.WaitUntilQuestDialogInitialized();
            QuestDialog panel = CreateTutorialPanel<QuestDialog>();
            QuestElement questElement = panel.GetQuestElementBySlotID(slotID);
            SetActiveParentLayoutGroup(questElement.transform, false);
            // The element's buttons are disabled for the tutorial, and the main button is then
            // made interactable explicitly below.
            questElement.DisableButtonsForTutorial(true);
            tutorialPanel.transform.SetAsLastSibling();
            
            HighlightElement(questElement.transform, false);
            // Button highlight is scaled 1.4 times horizontally and 0.95 times vertically; the
            // element highlight above uses no option.
            var highlighterOption = new HightlighterOption
            {
                HighlighterScaleX = 1.4f, 
                HighlighterScaleY = 0.95f
            };
            HighlightElement(questElement.GetMainButton().transform, true, highlighterOption);

            tutorialPanel.SetArrow(questElement.GetMainButton().transform);
            tutorialPanel.SetArrowAsLastSibling();
            
            var questMainButton = questElement.GetMainButton().GetComponent<QuestMainButton>();
            Debug.Assert(questMainButton != null, "Cannot find quest main button script");
            questMainButton.interactable = true;
            
            // Reset before the listener is attached, so the Finish called on click ends the wait
            // below.
            trigger.Reset(float.MaxValue);
            questMainButton.onClick.AddListener(()=>
            {
                CleanUp(questElement.transform);
                CleanUp(questElement.GetMainButton().transform);
                trigger.Finish();
            });
			yield return trigger;
			// Re-enables the element buttons disabled above, once the click has finished the
			// trigger.
			questElement.DisableButtonsForTutorial(false);
		}
	}
}
