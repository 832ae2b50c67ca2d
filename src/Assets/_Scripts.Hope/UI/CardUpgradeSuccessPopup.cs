namespace TaltaTix.Hope.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    using TaltaTix.Dialog;
    using TaltaTix.Hope.LootBox;
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.Npc;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    public class CardUpgradeSuccessPopup : MonoBehaviour
    {
        [SerializeField, NotNull]
        private PrefabPlaceholder cardHolderPlaceholder;

        [SerializeField, NotNull]
        private Text nameText;

        [SerializeField, NotNull]
        private Text typeText;

        [SerializeField, NotNull]
        private Text rarityText;

        [SerializeField, NotNull]
        private Text descriptionText;

        [SerializeField, NotNull]
        private HopeButton okayButton;

        [SerializeField, NotNull]
        private TextHighlightConfig textHighlightconfig;

        private CardHolder cardHolder;

        long npcDeltaXp;
        /// <summary>
        /// Moves the dialog's NPC panel into this popup and hides its level display.
        /// </summary>
        public void Init(UserAuthentication.PlayerCard playerCard, NpcPanel npcPanel, long npcDeltaXp)
        {
            //NpcPanel
            npcPanel.gameObject.transform.SetParent(base.transform); 
            npcPanel.DisableLevel();
            this.npcDeltaXp = npcDeltaXp;
            
            //LevelCardInfo
            this.cardHolder = this.cardHolderPlaceholder.Instantiate<CardHolder>();
            this.cardHolder.SetCard(playerCard, false);
            var gameArsenalCard = playerCard.GetGameData();
            // Uses the non-upgraded rarity colour, while the dialog uses the upgraded one after an
            // update.
            var cardColor = gameArsenalCard.Rarity.GetColor(false);
            this.nameText.text = playerCard.GetItemName();
            this.nameText.color = cardColor;
            this.rarityText.text = playerCard.GetItemRarity().GetName();
            this.rarityText.color = cardColor;
            this.typeText.text = gameArsenalCard.CardType.Value;
            // The card is already upgraded by now, so the current Level is shown. The dialog shows
            // Level + 1.
            SetDescriptionText(gameArsenalCard.GetDescriptionAtLevel(playerCard.Level));
            
            //OkayButton
            this.okayButton.ButtonClicked += OnClicked;
        }

        private void OnClicked()
        {       
            // Closes the top dialog, which takes this popup with it since it is a child of that
            // dialog. Then it opens the NPC level-up dialog with the weapon master's current XP
            // and this upgrade's delta.
            MonoSingleton<DialogManager>.Instance.GetTopDialog().CloseWithCallback(() =>
            {
                
                var npcLevelUpdadeDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<NpcLevelUpDialog>();
                npcLevelUpdadeDialog.SetLootBoxes(LootBoxManager.Instance.UnseenRewardLootBoxes);
                npcLevelUpdadeDialog.SetData(
                    Hope.UserAuthentication.NPC.WeaponMaster,
                    CurrentPlayer.Profile.WeaponMasterNpcXp,
                    npcDeltaXp);

                MonoSingleton<DialogManager>.Instance.ShowDialog(npcLevelUpdadeDialog);
            });

        }

        private void SetDescriptionText(string text)
        {
            text = text.Replace(GameDataCardDescriptionProcessor.ReplaceColorKeyword, $"#{this.textHighlightconfig.PositiveHighlightTextColorCode}");
            descriptionText.text = text;
        }
    }
}
