/*
 * Guides the player to press the confirm button in the card upgrade dialog. When resuming from a
 * saved checkpoint, OnUpdateRoutine first rebuilds the chain of dialogs: inventory, card inventory
 * for the active preset, info for the first upgradeable card, and then the upgrade dialog. It then
 * waits until a CardUpgradeDialog is showing and highlights its upgrade button.
 * ExplainUpgradeButton holds the routine on the shared trigger until OnClickUpgradeButton finishes
 * it; after that the panel is cleaned up and the button's sibling position is restored.
 */
namespace TaltaTix.Hope.Tutorial
{
    using System.Collections;
    using TaltaTix.Dialog;
    using TaltaTix.Hope.UI.CardManagement;
    using TaltaTix.Hope.UI.Inventory;
    using TaltaTix.UI.CardManagement;
    using TaltaTix.Utilities;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Confirm level up dialog
    /// </summary>
    public class SequenceCardUpgradePressConfirm : TutorialSequence
    {
        /// <summary>
        /// Vertical offset passed to SetArrow for the arrow on the upgrade button; the horizontal
        /// offset is zero.
        /// </summary>
        private const float upgradeArrowYOffset = 90f;

        private CardUpgradeButton upgradeButton;
        private CardUpgradeDialog cardUpgrade;

        public SequenceCardUpgradePressConfirm(ITutorialEventHandler handler) : base(handler) { }

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.CardUpgradeConfirm;

        protected override void OnStart() { }

        protected override IEnumerator OnUpdateRoutine()
        {
            // Reset here so a trigger finished in an earlier run cannot let the later yield pass
            // at once.
            trigger.Reset();

            if (IsRecovery)
            {
                var inventory = DialogManager.Instance.Factory.Create<InventoryDialog>();
                DialogManager.Instance.ShowDialog(inventory);

                var cardInventory = DialogManager.Instance.Factory.Create<CardInventoryDialog>();
                cardInventory.Init(Hope.PlayerManagement.CurrentPlayer.PresetManager.ActivePresetID);

                yield return new ShowAndWaitDialogOpened(cardInventory);

                var card = Hope.PlayerManagement.CurrentPlayer.CardManager.Inventory.GetFirstUpgradeableCard();
                var cardHolder = cardInventory.GetCardHolderByID(card.GameDataID);
                cardInventory.ShowInfoDialog(cardHolder.PlayerCard);

                cardUpgrade = DialogManager.Instance.Factory.Create<CardUpgradeDialog>();
                cardUpgrade.Init(cardHolder.PlayerCard);

                yield return new ShowAndWaitDialogOpened(cardUpgrade);
            }

            // The cast gives null until a CardUpgradeDialog is the showing dialog, and Unity's
            // object-to-bool conversion turns null into false, so this waits for that dialog.
            yield return new WaitUntil(() =>
            {
                return tutorialEventHandler.UIHandler.CurrentShowingDialog as CardUpgradeDialog;
            });

            cardUpgrade = CreateTutorialPanel<CardUpgradeDialog>();
            upgradeButton = cardUpgrade.GetCardUpgradeButton();

            yield return new WaitUntil(() =>
            {
                return upgradeButton.gameObject.activeInHierarchy;
            });

            // Captured before highlighting and put back after CleanUpAll, so the button ends in
            // the same slot among its siblings.
            int saveIndex = upgradeButton.transform.GetSiblingIndex();
            yield return ExplainUpgradeButton();
            CleanUpAll();
            upgradeButton.transform.SetSiblingIndex(saveIndex);
        }

        private IEnumerator ExplainUpgradeButton()
        {
            HighlightElement(upgradeButton.transform, true);
            tutorialPanel.SetArrow(upgradeButton.transform, 0f, upgradeArrowYOffset);
            HideBlackCurtain();
            upgradeButton.onClick.AddListener(OnClickUpgradeButton);

            yield return trigger;
        }

        /// <summary>
        /// Unsubscribes first so that further clicks on the same button cannot finish the trigger
        /// again.
        /// </summary>
        private void OnClickUpgradeButton()
        {
            upgradeButton.onClick.RemoveListener(OnClickUpgradeButton);
            trigger.Finish();
        }
    }
}
