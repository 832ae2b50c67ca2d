/*
 * Tutorial step for the card-management checkpoint: it waits for the inventory dialog, creating it
 * and a tutorial panel first when resuming from a saved checkpoint. It then puts an arrow and
 * highlight on the deck panel and waits until the card inventory dialog is showing before removing
 * the highlight.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Tutorial
{
    public class SequenceCardUpgradeManagement : TutorialSequence
    {
        #region Member
        InventoryDialog inventory;
        #endregion Member
        public SequenceCardUpgradeManagement(ITutorialEventHandler handler) : base(handler) { }
        public override TutorialCheckpoint Checkpoint { get { return TutorialCheckpoint.UpgradeManagementPress; }}
        protected override void OnStart() {}
        
        protected override IEnumerator OnUpdateRoutine()
        {
            if (IsRecovery)
            {
                // Show an untutorded one first.
                this.inventory = MonoSingleton<DialogManager>.Instance.Factory.Create<InventoryDialog>();
                yield return new ShowAndWaitDialogOpened(this.inventory);
                
                // On recovery CreateTutorialPanel runs here, to reach the deck panel animator, and
                // again below after the shared wait.
                this.inventory = CreateTutorialPanel<InventoryDialog>();
                // Since this is a recovery, add the wait time.
                yield return new WaitAnimationEnd(this.inventory.GetDeckPanelAnimator());
            }
            yield return new UnityEngine.WaitUntil(()=>{ return this.tutorialEventHandler.UIHandler.CurrentShowingDialog as InventoryDialog;});
            this.inventory = CreateTutorialPanel<InventoryDialog>();
            yield return this.ExplainEditCardDeck();
            this.CleanUpAll();
        }

        IEnumerator ExplainEditCardDeck()
        {
            this.tutorialPanel.SetArrow(this.inventory.GetPanelDeck().transform);
            this.tutorialPanel.SetArrowPointingDirection(Hope.UI.Tutorial.TutorialPanel.ArrowPointingDirection.Bottom);
            this.HighlightElement(this.inventory.GetPanelDeck().transform, true);
            this.tutorialEventHandler.UIHandler.DestroyHighlightEffect(
                this.inventory.GetPanelDeck().transform);
            // The step ends only once a CardInventoryDialog is the showing dialog, the same
            // condition SequenceCardUpgradeCardSelect waits for.
            yield return new UnityEngine.WaitUntil(()=>{ return this.tutorialEventHandler.UIHandler.CurrentShowingDialog as TaltaTix.UI.CardManagement.CardInventoryDialog; });
            this.UnHighlightElement(this.inventory.GetPanelDeck().transform, false);
        }
    }
}
