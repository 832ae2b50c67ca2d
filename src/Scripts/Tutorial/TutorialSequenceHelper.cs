/*
 * Coroutine helpers that rebuild the dialog stack when a tutorial resumes, each recovery building
 * on a smaller one: the inventory first, then the equipment or card inventory on top, then an info
 * dialog. Later steps fetch the dialog they need with GetTopDialog, so they depend on the earlier
 * step having left it on top. The class also finds the card holder for a tutorial quest's
 * highlighted reward and waits for the quest dialog to finish setting up.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI.CardManagement;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Tutorial
{
    public static class SequenceHelper
    {
        public static IEnumerator RecoverInventoryDialog()
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<InventoryDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
            // The trailing yield gives the shown dialog a frame before the caller continues.
            yield return null;
        }

        public static IEnumerator RecoverWeaponEquipmentDialog()
        {
            yield return RecoverInventoryDialog();
            var equipmentDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<EquipmentDialog>();
            // The equipment dialog opens on the active preset with its weapon tab selected.
            equipmentDialog.SetPresetID(PlayerManager.Instance.CurrentPlayer.PresetManager.ActivePresetID);
            equipmentDialog.SetEquipmentTab(TaltaTix.Hope.UserAuthentication.EquipmentSlotType.Weapon);
            MonoSingleton<DialogManager>.Instance.ShowDialog(equipmentDialog);
            yield return null;
        }

        public static IEnumerator RecoverEquipmentInfoDialog(string equipmentId)
        {
            yield return RecoverWeaponEquipmentDialog();
            // Depends on RecoverWeaponEquipmentDialog having left the EquipmentDialog on top;
            // equipmentId must match a holder in that dialog.
            var equipmentDialog = MonoSingleton<DialogManager>.Instance.GetTopDialog() as EquipmentDialog;
            var equipmentHolder = equipmentDialog.GetEquipmentHolderById(equipmentId);
            var equipmentInfoDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<EquipmentInfoDialog>();
            equipmentInfoDialog.SetEquipmentInfo(equipmentHolder.PlayerEquipment,
                PlayerManager.Instance.CurrentPlayer.PresetManager.ActivePresetID);
            MonoSingleton<DialogManager>.Instance.ShowDialog(equipmentInfoDialog);
            yield return null;
        }

        public static IEnumerator RecoverCardInventoryDialog()
        {
            yield return RecoverInventoryDialog();
            // The inventory dialog shown by RecoverInventoryDialog must still be on top, because
            // it opens the card inventory dialog itself.
            var inventoryDialog = MonoSingleton<DialogManager>.Instance.GetTopDialog() as InventoryDialog;
            inventoryDialog.ShowCardInventoryDialog();
            yield return null;
        }

        public static IEnumerator RecoverQuestDialog()
        {
            var questDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<QuestDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(questDialog);
            yield return null;
        }

        public static IEnumerator RecoverCardInfoDialog(int questId)
        {
            yield return RecoverCardInventoryDialog();
            var cardInventoryDialog =
                MonoSingleton<DialogManager>.Instance.GetTopDialog() as CardInventoryDialog;
            Debug.Assert(cardInventoryDialog != null, "Invalid dialog on top!");
            
            // questId is a tutorial quest order, used to find the card matching that quest's
            // highlighted reward.
            CardHolder cardHolder = GetQuestCardHolder(cardInventoryDialog, questId);
            cardInventoryDialog.ShowInfoDialog(cardHolder.PlayerCard);
            yield return null;
        }

        public static CardHolder GetQuestCardHolder(CardInventoryDialog cardInventoryDialog, int questId)
        {
            // Only active holders are searched, since GetComponentsInChildren is called without
            // includeInactive.
            CardHolder[] cardHolderInDialogs = cardInventoryDialog.GetCardCollectionScrollRect().GetComponentsInChildren<CardHolder>();

            CardHolder cardHolder = null;
            for (int i = 0; i < cardHolderInDialogs.Length; i++)
            {
                var card = cardHolderInDialogs[i];

                // Holders with no PlayerCard are skipped.
                if (card == null || card.PlayerCard == null)
	                continue;
                
                // The first holder whose card ID equals the quest's HighlightRewardID is returned;
                // if none match, the result is null.
                if (card.PlayerCard.GameDataID == GameAuthentication<PlayerData,GameData>.Instance.GameData.GetGameDataTutorialQuestByOrder(questId).HighlightRewardID)
                {
                    cardHolder = card;
                    break;
                }
            }

            return cardHolder;
        }

        public static IEnumerator WaitUntilQuestDialogInitialized()
        {
            // First waits for a QuestDialog to be the showing dialog, then reads it from the top
            // of the dialog stack.
            yield return new WaitUntil(() => { return MonoSingleton<TutorialManager>.Instance.UIHandler.CurrentShowingDialog is QuestDialog; });
            var questDialog = MonoSingleton<DialogManager>.Instance.GetTopDialog() as QuestDialog;
            // HideBlockInputObject is called with false before the wait and true after it,
            // bracketing the dialog's initialization and element display transition.
            MonoSingleton<TutorialManager>.Instance.UIHandler.HideBlockInputObject(false);
            yield return new WaitUntil(() => questDialog.IsInitialized && questDialog.FinishedQuestElementsDisplayTransition);
            MonoSingleton<TutorialManager>.Instance.UIHandler.HideBlockInputObject(true);
        }
    }
}
