/*
 * Fills an offer details dialog from a promotion item's payload: title and its color, a localized
 * line with the remaining time, an optional description, then the equipment, card and
 * lootbox-plus-currency sections, each filled by its own container.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Purchase;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Store;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.UI.Shop
{
    public class OfferDetailsDialog : BaseDialog
    {
        [SerializeField]
        [NotNull]
        private Text titleText;

        [SerializeField]
        [NotNull]
        private Text endTimeText;

        [SerializeField]
        [NotNull]
        private Text descriptionText;

        [SerializeField]
        [NotNull]
        private EquipmentOfferContainer equipmentContainer;

        [SerializeField]
        [NotNull]
        private CardOfferContainer cardContainer;

        [SerializeField]
        [NotNull]
        private LootboxAndCurrencyOfferContainer lootboxAndCurrencyContainer;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        public void SetData(ShopPromotionItem promotionItem)
        {
            titleText.text = promotionItem.PayloadData.TitleText;
            titleText.color = promotionItem.PayloadData.GetColor();

            // The localized format string receives the item's remaining time as its first
            // argument; an offer with no end date yields an empty string there.
            endTimeText.text = string.Format("shop/offer/ends-in".Get(), promotionItem.GetEndingTimeText());
            // A null description leaves the text the prefab already shows.
            if (promotionItem.PayloadData.DescriptionText != null)
            {
                descriptionText.text = promotionItem.PayloadData.DescriptionText;
            }

            // Payload lists pass through unchanged, null included; the equipment container hides
            // itself on null, and the lootbox container treats a null list as no lootboxes.
            equipmentContainer.Init(promotionItem.PayloadData.Equipment);

            cardContainer.Init(promotionItem.PayloadData.Cards);

            lootboxAndCurrencyContainer.Init(promotionItem.PayloadData.Lootboxes, promotionItem.PayloadData.SoftCurrency, promotionItem.PayloadData.HardCurrency);
        }
    }
}
