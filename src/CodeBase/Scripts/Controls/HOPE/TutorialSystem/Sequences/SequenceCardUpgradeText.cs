/*
 * Shows a centered message that introduces card upgrades once the inventory dialog is open. On
 * recovery the inventory is opened first. The routine then waits for the inventory to be showing
 * and for the deck panel animation to end, and it holds on the trigger until the Next button
 * finishes it.
 */
namespace TaltaTix.Hope.Tutorial
{
    using System.Collections;
    using TaltaTix.Dialog;
    using TaltaTix.Hope.UI.Inventory;
    using TaltaTix.Hope.UI.Tutorial;
    using TaltaTix.Utilities;
    using UnityEngine;

    /// <summary>
    /// First open card upgrade tutorial
    /// </summary>
    public class SequenceCardUpgradeText : TutorialSequence
    {
        private InventoryDialog inventory;

        public SequenceCardUpgradeText(ITutorialEventHandler handler) : base(handler) { }

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.UpgradeText;

        protected override void OnStart() { }

        protected override IEnumerator OnUpdateRoutine()
        {
            trigger.Reset();

            if (IsRecovery)
            {
                inventory = DialogManager.Instance.Factory.Create<InventoryDialog>();
                yield return new ShowAndWaitDialogOpened(inventory);
            }

            yield return new WaitUntil(() =>
            {
                return tutorialEventHandler.UIHandler.CurrentShowingDialog as InventoryDialog;
            });

            inventory = CreateTutorialPanel<InventoryDialog>();

            // Waits for the deck panel's animator to finish, so the message appears only after the
            // opening animation.
            yield return new WaitAnimationEnd(inventory.GetDeckPanelAnimator());
            yield return ShowUpgradeMessage();
            CleanUpAll();
        }

        private IEnumerator ShowUpgradeMessage()
        {
            // The title text is resolved from this key; the description argument is null.
            string title = "tutorial/card-upgrade/upgrade-new-card-message".Get();
            tutorialPanel.ShowInfoPanel(title, null, TutorialPanel.PanelAlignment.Center);
            // The Next button is the only thing that finishes the trigger here, so the step waits
            // for it.
            tutorialPanel.ShowNextButton(() =>
            {
                trigger.Finish();
            });

            yield return trigger;
        }
    }
}
