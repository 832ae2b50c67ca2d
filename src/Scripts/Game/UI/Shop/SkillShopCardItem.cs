/*
 * A shop entry for one skill card. Init stores the card data, looks up the player's owned copy to
 * learn whether its collecting limit is reached, spawns a CardHolder under the container, and
 * wires the buy button and the card click. SetItemActive refreshes the card, the gray-out and the
 * sold-out text whenever purchasability changes. Init calls it, so cardHolder must exist first. A
 * buy click, from the button or from the card info dialog, is forwarded through BuyButtonClicked
 * with this item, and the purchase itself is left to the subscriber.
 */
using System;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.UI.CardManagement;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Dialog;
using TaltaTix.Utilities;
using NotNullAttribute = TaltaTix.Utilities.Inspector.NotNullAttribute;

namespace TaltaTix.Hope.UI.Shop {
    public class SkillShopCardItem : BaseShopItem {
        [Header("Item Object")]
        [SerializeField] [NotNull] private Transform cardContainer;
        [SerializeField] [NotNull] private CardHolder cardHolderPrefab;
        [SerializeField] [NotNull] private CardUIConfig cardUiConfig;
        [SerializeField] [NotNull] private Text amountText;

        private ShopDialog shopDialog;
        private bool canPurchase;
        private PlayerCard playerCard;
        private CardHolder cardHolder;

        public event Action<SkillShopCardItem> BuyButtonClicked;

        public GameDataCard Data { get; private set; }

        public bool HasReachedCollectingLimit { get; private set; }

        public void Init(ShopDialog shopDialog, GameDataCard gameDataCard, bool purchased) {
            this.shopDialog = shopDialog;
            name = gameDataCard.ID;
            Data = gameDataCard;
            // This only reflects whether the item was already bought; the collecting limit is
            // tracked separately in HasReachedCollectingLimit.
            canPurchase = !purchased;
            HasReachedCollectingLimit = false;
            // A null result means the player owns no copy, and HasReachedCollectingLimit then
            // stays false.
            playerCard = CurrentPlayer.CardManager.Inventory.GetCard(Data.ID);
            if (playerCard != null) {
                HasReachedCollectingLimit = playerCard.IsReachCollectingLimit();
            }
            // This must run before SetItemActive below, which dereferences cardHolder.
            cardHolder = Instantiate(cardHolderPrefab, cardContainer);
            SetItemDescription();
            SetItemActive(canPurchase);
            buyButton.SetPrice((long)Data.PriceSoftCurrency, CurrencyID.SoftCurrency);
            buyButton.ButtonClicked += new System.Action(OnClickedBuyButton);
            cardHolder.CardClicked += new System.Action<CardHolder>(OnClickedItemIconButton);
            cardHolder.HideCardDetail();
            cardHolder.DisplayWeaponTypeIcon(true);
            cardHolder.SetRewardCardHolderVFX(true, gameDataCard.Rarity);
        }

        /// <summary>
        /// Each call resets the card display and gray-out, so it can be called again whenever the
        /// item's state changes.
        /// </summary>
        public override void SetItemActive(bool isItemActive) {
            canPurchase = isItemActive;
            SetItemDisplay();
            SetGreyColor(isItemActive);
            SetSoldOutMessage(GetSoldOutMessage());
            cardHolder.HideCardDetail();
            base.SetItemActive(isItemActive);
        }

        /// <summary>
        /// The message is chosen by ownership, not by canPurchase. A card at its collecting limit
        /// gets the max-duplicates text, and any other case gets the sold-out text.
        /// </summary>
        private string GetSoldOutMessage() {
            if (!CanPurchase()) {
                return "shop/skill-shop-card-item/max-dublicates".Get();
            }
            return "shop/skill-shop-card-item/sold-out".Get();
        }

        /// <summary>
        /// A null playerCard means none is owned, so nothing limits buying it.
        /// </summary>
        private bool CanPurchase() {
            if (playerCard == null) {
                return true;
            }
            return !playerCard.IsReachCollectingLimit();
        }

        private void SetItemDisplay() {
            cardHolder.SetCard(Data);
        }

        private void SetGreyColor(bool isItemActive) {
            // Gray-out is the inverse of active: an active item is shown in full color.
            cardHolder.SetGrayOut(!isItemActive);
        }

        private void OnClickedBuyButton() {
            if (BuyButtonClicked != null) {
                BuyButtonClicked(this);
            }
        }

        private void OnClickedItemIconButton(CardHolder cardHolder) {
            CardInfoDialog cardInfoDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CardInfoDialog>();
            // The card is looked up again at click time instead of reusing playerCard, so the
            // dialog sees the current inventory.
            PlayerCard playerCardToShow = CurrentPlayer.CardManager.Inventory.GetCard(Data.ID);
            // The dialog receives OnClickedBuyButton, so buying from it raises the same
            // BuyButtonClicked event as the shop button.
            cardInfoDialog.Init(playerCardToShow, Data, canPurchase, new Action(OnClickedBuyButton));
            MonoSingleton<DialogManager>.Instance.ShowDialog(cardInfoDialog);
        }

        private void SetItemDescription() {
            var localizedName = Data.LocalizationName.Get();
            SetMessage(localizedName);
            SetMessageColor(Data.Rarity.GetColor());
            string localizedAmount = "shop/skill-shop-card-item/amount".Get();
            // NPCRandomAmount fills the first placeholder of the localized pattern.
            amountText.text = string.Format(localizedAmount, Data.NPCRandomAmount);
        }
    }
}
