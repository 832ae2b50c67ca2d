/*
 * Guides the player to press the upgrade button on a card's info dialog. On recovery it reopens
 * the inventory and the card inventory for the active preset and shows info for the first
 * upgradeable card. In every case it then waits for a CardInfoDialog to be showing, builds the
 * tutorial panel over it and highlights that dialog's upgrade button. The routine stays on the
 * trigger until the button's ButtonClicked event fires, then cleans up.
 */
namespace TaltaTix.Hope.Tutorial
{
    using System.Collections;
    using TaltaTix.Dialog;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.Inventory;
    using TaltaTix.UI.CardManagement;
    using TaltaTix.Utilities;
    using UnityEngine;

    /// <summary>
    /// Press upgradeButton during tutorial card upgrade.
    /// </summary>
    public class SequenceCardUpgradePressUpgrade : TutorialSequence
    {
        private CardInventoryDialog cardInventory;
        private HopeButton upgradeButton;

        public SequenceCardUpgradePressUpgrade(ITutorialEventHandler handler) : base(handler) { }

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.CardUpgradeButton;

        protected override void OnStart() { }

        protected override IEnumerator OnUpdateRoutine()
        {
            trigger.Reset();

            if (IsRecovery)
            {
                var inventory = DialogManager.Instance.Factory.Create<InventoryDialog>();
                DialogManager.Instance.ShowDialog(inventory);

                cardInventory = DialogManager.Instance.Factory.Create<CardInventoryDialog>();
                cardInventory.Init(Hope.PlayerManagement.CurrentPlayer.PresetManager.ActivePresetID);

                yield return new ShowAndWaitDialogOpened(cardInventory);

                // Recovery opens info for the first upgradeable card in the inventory, found in
                // the card inventory by its GameDataID.
                var card = Hope.PlayerManagement.CurrentPlayer.CardManager.Inventory.GetFirstUpgradeableCard();
                var cardHolder = cardInventory.GetCardHolderByID(card.GameDataID);
                cardInventory.ShowInfoDialog(cardHolder.PlayerCard);
            }

            yield return new WaitUntil(() =>
            {
                return tutorialEventHandler.UIHandler.CurrentShowingDialog as CardInfoDialog;
            });

            var cardInfo = CreateTutorialPanel<CardInfoDialog>();
            HideBlackCurtain();
            upgradeButton = cardInfo.GetCardUpgradeButton();

            // Waits until the button is active in the hierarchy, so the highlight and arrow are
            // not placed on an object that is still hidden.
            yield return new WaitUntil(() =>
            {
                return upgradeButton.gameObject.activeInHierarchy;
            });

            yield return ExplainUpgradeButton();
            CleanUpAll();
        }

        private IEnumerator ExplainUpgradeButton()
        {
            SetActiveParentLayoutGroup(upgradeButton.transform, false);
            HighlightElement(upgradeButton.transform, true);
            tutorialPanel.SetArrow(upgradeButton.transform);
            upgradeButton.ButtonClicked += OnClickUpgrade;

            yield return trigger;
        }

        /// <summary>
        /// Unhooked before finishing, so this handler runs only once per run of the sequence.
        /// </summary>
        private void OnClickUpgrade()
        {
            upgradeButton.ButtonClicked -= OnClickUpgrade;
            trigger.Finish();
        }
    }
}
