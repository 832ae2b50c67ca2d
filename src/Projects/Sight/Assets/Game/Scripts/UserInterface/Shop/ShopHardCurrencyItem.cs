/*
 * Shop entry for a store product that grants hard currency. Init reads the product and its reward
 * data, shows the reward amount, first-time bonus and localized store price, and loads the icon.
 * Buy clicks are forwarded as BuyButtonClicked, carrying the item itself.
 */
using UnityEngine;
using TaltaTix.Store.Model;
using TaltaTix.Utilities;
using System;
using TaltaTix.Utilities.Inspector;
using TaltaTix.ResourceMamanagement;
using UnityEngine.UI;
using TaltaTix.Hope.PlayerManagement;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopHardCurrencyItem : BaseShopItem
    {
        public event Action<ShopHardCurrencyItem> BuyButtonClicked;
        public string ProductID { get; private set; }
        public bool IsFirstTime { get; private set; }
        public Sprite ItemSprite { get; private set; }      

        [SerializeField, NotNull] private Image firstTimePurchaseImg;
        [SerializeField, NotNull] private Text extraAmountText;

        public void Init(GameProduct product, ProductReward modelData)
        {
            // Both the item's and the button's subscribers are dropped first, so a repeated Init
            // leaves only the handler added below.
            ClearEvent();
            buyButton.ClearEvent();      

            ProductID = product.ProductID;
            // The loaded icon is kept on the item so callers can read it.
            ItemSprite = ResourceManager.Instance.LoadAsset<Sprite>(modelData.IconPath);

            itemMessage.text = $"x{modelData.HardCurrency}";
            buyButton.SetPrice(product.StoreProduct.metadata.localizedPriceString);
            buyButton.ButtonClicked += OnClickBuy;
            SetItemIcon(ItemSprite);

            itemMessage.text = $"x{modelData.HardCurrency}";
            extraAmountText.text = $"+{modelData.FirstTimeExtra}";
            // First-time status is looked up with GetStoreProductID() from the player's data.
            IsFirstTime = CurrentPlayer.Data.IsFirstTimePurchase(product.GetStoreProductID());
            FirstTimePurchaseActiveStatus(IsFirstTime);
        }

        /// <summary>
        /// Shows or hides the bonus badge and the bonus amount together.
        /// </summary>
        public void FirstTimePurchaseActiveStatus(bool status)
        {
                firstTimePurchaseImg.gameObject.SetActive(status);
                extraAmountText.gameObject.SetActive(status);
        }
        public void ClearEvent()
        {             
           BuyButtonClicked = null;
        }

        private void OnClickBuy()
        {
            BuyButtonClicked?.Invoke(this);
        }
    }
}
