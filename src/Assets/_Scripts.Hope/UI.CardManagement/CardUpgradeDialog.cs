namespace TaltaTix.Hope.UI.CardManagement
{
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.Utilities.Inspector;
    using TaltaTix.Utilities;
    using TaltaTix.Hope.UI.Npc;
    using TaltaTix.Hope.LootBox;
    using TaltaTix.Dialog;
    using TaltaTix.Hope.PlayerManagement;

    /// <summary>
    /// Shows the card's next-level details, the upgrade price and the upgrade button, next to the
    /// weapon master NPC panel.
    /// </summary>
    public class CardUpgradeDialog : BaseDialog
    {
        [SerializeField, NotNull]
        private RectTransform cardContainer;

        [SerializeField, NotNull]
        private RectTransform priceContainer;

        [SerializeField, NotNull]
        private Text cardNameText;

        [SerializeField, NotNull]
        private Text rarityText;

        [SerializeField, NotNull]
        private Text typeText;

        [SerializeField, NotNull]
        private Text priceText;

        [SerializeField, NotNull]
        private Text descriptionText;

        [SerializeField, NotNull]
        private CardHolder cardHolderPrefab;

        [SerializeField, NotNull]
        private CardUIConfig cardUIConfig;

        [SerializeField, NotNull]
        private CardUpgradeButton upgradeButton;

        [SerializeField, NotNull]
        private PrefabPlaceholder npcPanelPlaceholder;

        [SerializeField, NotNull]
        private CardUpgradeSuccessPopup cardSuccessUpgradePopupPrefab;

        [SerializeField, NotNull]
        private TextHighlightConfig textHighlightconfig;

        private CardHolder cardHolder;
        private PlayerCard playerCard;

        private NpcPanel npcPanel;
        private long npcDeltaXp;

        public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }

        /// <summary>
        /// Order matters. The button's Init reads the cost, and the NPC panel has to exist before
        /// CreateUpgradeSuccessPopoup hands it to the popup.
        /// </summary>
        public void Init(PlayerCard playerCard)
        {
            this.playerCard = playerCard;
            // Removed again in OnClosed so the card stops calling into a closed dialog.
            this.playerCard.CardUpdated += OnCardUpdated;

            this.cardHolder = Instantiate(this.cardHolderPrefab, this.cardContainer);
            this.cardHolder.SetCard(playerCard, false);

            SetCardInfo();
            SetupUpgradeButton();
            SetNPCInfo();
            DisplayUpgradeButton(true);
            DisplayPriceContainer(true);
        }

        public void DisplayUpgradeButton(bool status)
        {
            this.upgradeButton.gameObject.SetActive(status);
        }

        /// <summary>
        /// Set by the upgrade callback before the popup is created, so the popup gets this
        /// upgrade's XP.
        /// </summary>
        public void SetNpcDeltaXp(long xp)
        {
            this.npcDeltaXp = xp;
        }

        public CardUpgradeButton GetCardUpgradeButton()
        {
            return upgradeButton;
        }

        public void CreateUpgradeSuccessPopoup()
        {
            // The popup is parented under this dialog, so it goes away when the dialog closes.
            var popup = Instantiate(this.cardSuccessUpgradePopupPrefab, this.transform);
            popup.Init(playerCard, npcPanel, npcDeltaXp);
        }
        
        private void SetNPCInfo()
        {
            npcPanel = npcPanelPlaceholder.Instantiate<NpcPanel>();
            npcPanel.SetData(Hope.UserAuthentication.NPC.WeaponMaster.GetNPCData(), true);  
        }

        /// <summary>
        /// After an upgrade the price is hidden and the details are redrawn with the upgraded
        /// rarity colour.
        /// </summary>
        private void OnCardUpdated()
        {
            DisplayPriceContainer(false);
            SetCardInfo(true);
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            this.playerCard.CardUpdated -= OnCardUpdated;
        }

        private void DisplayPriceContainer(bool display)
        {
            this.priceContainer.gameObject.SetActive(display);
        }

        private void SetupUpgradeButton()
        {
            this.upgradeButton.Init(this, playerCard);
        }

        private void SetCardInfo(bool upgraded = false)
        {
            Debug.Assert(playerCard != null);
            var gameArsenalCard = playerCard.GetGameData();
            // Shows the description for the next level, which is what the upgrade grants. A level
            // 3 card shows level 4 text. The success popup uses Level instead.
            var descriptionString = gameArsenalCard.GetDescriptionAtLevel(playerCard.Level + 1);
            var priceString = playerCard.GetLevelByRarity().SoftCurrencyRequired;
            var rarityColor = gameArsenalCard.Rarity.GetColor(upgraded);
            SetCardNameText(this.playerCard.GetItemName(), rarityColor);
            SetRarityText(this.playerCard.GetItemRarity().GetName(), rarityColor);
            SetPriceText(priceString.ToString());
            SetTypeText(gameArsenalCard.CardType.Value);
            SetDescriptionText(descriptionString);
        }

        private void SetCardNameText(string text, Color fontColor)
        {
            cardNameText.text = text;
            cardNameText.color = fontColor;
        }

        private void SetRarityText(string text, Color fontColor)
        {
            rarityText.text = text;
            rarityText.color = fontColor;
        }

        private void SetPriceText(string text)
        {
            priceText.text = text;
        }

        private void SetTypeText(string text)
        {
            typeText.text = text;
        }

        private void SetDescriptionText(string text)
        {
            // The colour keyword is replaced with the '#'-prefixed positive highlight code from
            // the config.
            text = text.Replace(GameDataCardDescriptionProcessor.ReplaceColorKeyword, $"#{this.textHighlightconfig.PositiveHighlightTextColorCode}");
            descriptionText.text = text;
        }
    }
}
