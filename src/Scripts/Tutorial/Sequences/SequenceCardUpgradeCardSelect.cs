/*
 * Tutorial step for the card-select checkpoint: it waits until the card inventory dialog is
 * showing, first rebuilding the inventory and card inventory dialogs when resuming from a saved
 * checkpoint. It then points an arrow at the first upgradeable card, highlights it and waits on a
 * trigger that OnClickCard finishes when that card is clicked, after which all tutorial UI is
 * cleaned up.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.UI.CardManagement;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.Tutorial
{
    public class SequenceCardUpgradeCardSelect : TutorialSequence
    {
#region Member
        CardInventoryDialog cardInventory;
#endregion Member
        public SequenceCardUpgradeCardSelect(ITutorialEventHandler handler) : base(handler) { }
        public override TutorialCheckpoint Checkpoint { get { return TutorialCheckpoint.CardUpgradeSelection; }}
        protected override void OnStart() {}
        
        protected override IEnumerator OnUpdateRoutine()
        {
            // The trigger is reset before either path runs, so the yield on it in
            // ExplainSelectUpgradeableCard lasts until OnClickCard calls Finish.
            this.trigger.Reset(float.MaxValue);
            // At this point, the cards will be empty since the dialog was already created and opened.
            if (this.IsRecovery)
            {
                // On recovery, the inventory dialog is shown first and the card inventory dialog,
                // set up for the active preset, is opened after it and awaited.
                var inventory = MonoSingleton<DialogManager>.Instance.Factory.Create<InventoryDialog>();
                MonoSingleton<DialogManager>.Instance.ShowDialog(inventory);
                cardInventory = MonoSingleton<DialogManager>.Instance.Factory.Create<CardInventoryDialog>();
                cardInventory.Init(PlayerManager.Instance.CurrentPlayer.PresetManager.ActivePresetID);
                yield return new ShowAndWaitDialogOpened(cardInventory);
            }
            yield return new UnityEngine.WaitUntil(()=>{ return this.tutorialEventHandler.UIHandler.CurrentShowingDialog as CardInventoryDialog; });
            // cardInventory is reassigned here on both paths, so the card lookup below uses the
            // dialog that CreateTutorialPanel returns.
            cardInventory = this.CreateTutorialPanel<CardInventoryDialog>();
            yield return this.ExplainSelectUpgradeableCard();
            this.CleanUpAll();
        }

        IEnumerator ExplainSelectUpgradeableCard()
        {
            var playerCard = PlayerManager.Instance.CurrentPlayer.CardManager.Inventory.GetFirstUpgradeableCard();
            UnityEngine.Debug.Assert(playerCard != null, "Player must have upgradeable card");
            var cardHolder = this.cardInventory.GetCardHolderByID(playerCard.GameDataID);
            
            this.SetActiveParentLayoutGroup(cardHolder.transform, false);
            this.tutorialPanel.SetArrowAbove(cardHolder.transform);
            this.tutorialPanel.SetArrowPointingDirection(Hope.UI.Tutorial.TutorialPanel.ArrowPointingDirection.Bottom);
            this.HighlightElement(cardHolder.transform, true);
            // This subscription pairs with the unsubscribe in OnClickCard, so the handler runs
            // once per explanation.
            cardHolder.CardClicked += OnClickCard;
            yield return this.trigger;
        }

        void OnClickCard(CardHolder cardHolder)
        {
            // Unsubscribing before finishing means a second click on the same holder does not
            // reach the trigger again.
            cardHolder.CardClicked -= OnClickCard;
            this.trigger.Finish();
        }
    }
}
