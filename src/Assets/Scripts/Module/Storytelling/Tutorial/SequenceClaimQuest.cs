/*
 * Guides the player to claim the completed tutorial quest from the quest dialog. If QuestManager
 * has no claimable quest, the sequence logs an assertion and ends at once, and no XP reward
 * sub-checkpoint is reported. Otherwise it highlights the completed quest element's main button
 * and waits on a trigger. Either that button's click listener or the DialogClosed handler, when a
 * QuestClaimXPRewardDialog closes, finishes the trigger.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.QuestManagement;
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
    public class SequenceClaimQuest : TutorialSequence
    {
        public SequenceClaimQuest(ITutorialEventHandler handler) : base(handler) {}

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.Quest1ReceiveLootbox;

        /// <summary>
        /// Uses the same claimable-quest check as the guard in OnUpdateRoutine; XPRewardAnimation1
        /// follows only while a claimable quest exists.
        /// </summary>
        public override TutorialCheckpoint SubCheckpoint => HasClaimableQuest() ? TutorialCheckpoint.XPRewardAnimation1 : TutorialCheckpoint.None;

        protected override void OnStart() {}

        private bool HasClaimableQuest()
        {
            return QuestManager.Instance.GetClaimableQuest() != null;
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            if(!HasClaimableQuest())
            {
                Debug.LogAssertion("Quest for this tutorial already claimed");
                yield break;
            }
            
            if(IsRecovery)
            {
                yield return SequenceHelper.RecoverQuestDialog();
            }
            
            yield return SequenceHelper.WaitUntilQuestDialogInitialized();
            // Subscribed before the panel is built. The handler removes itself only when an XP
            // reward dialog closes, so other closes leave it attached.
            DialogManager.Instance.DialogClosed += HandleOnDialogClosed;
            
            yield return SequenceHelper.WaitUntilQuestDialogInitialized();
            QuestDialog panel = CreateTutorialPanel<QuestDialog>();
            
            QuestElement questElement = panel.GetCompletedQuestElement();
            // GetCompletedQuestElement must find an element, as the code below uses it without a
            // null check.
            Debug.Assert(questElement != null, "QuestElement cannot be null");
            questElement.DisableButtonsForTutorial(true);
            SetActiveParentLayoutGroup(questElement.transform, false);

            var questMainButton = questElement.GetMainButton().GetComponent<QuestMainButton>();
            Debug.Assert(questMainButton != null, "Cannot find QuestMainButton");

            questMainButton.interactable = true;
            HighlightElement(questElement.transform, false);
		    var highlighterOption = new HightlighterOption
		    {
		        HighlighterScaleX = 1.4f,
		        HighlighterScaleY = 0.95f
		    };
            HighlightElement(questMainButton.transform, true, highlighterOption);
            
            tutorialPanel.SetArrow(questMainButton.transform);
            tutorialPanel.SetArrowAsLastSibling();
            
            // Reset after the DialogClosed subscription but before the click listener is attached;
            // both paths call Finish on this trigger.
            trigger.Reset(float.MaxValue);
            
            // Declared as null first, so the lambda can refer to itself and remove its own
            // listener after one click.
            UnityEngine.Events.UnityAction highlightCleanUp = null;
            highlightCleanUp = () =>
            {
                CleanUp(questMainButton.transform);
                CleanUp(questElement.transform);
                trigger.Finish();
                questMainButton.onClick.RemoveListener(highlightCleanUp);
            };
            
            questMainButton.onClick.AddListener(highlightCleanUp);
            // The element buttons and layout group are re-enabled before the wait rather than
            // after it, once the listener is in place.
            questElement.DisableButtonsForTutorial(false);
            SetActiveParentLayoutGroup(questElement.transform, true);
            yield return trigger;
        }

        private void HandleOnDialogClosed(BaseDialog dialog)
        {
            if(dialog is QuestClaimXPRewardDialog)
            {
                DialogManager.Instance.DialogClosed -= HandleOnDialogClosed;
                trigger.Finish();
            }
        }
    }
}
