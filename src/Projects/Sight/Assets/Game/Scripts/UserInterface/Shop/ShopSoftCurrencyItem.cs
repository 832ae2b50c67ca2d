/*
 * Shop entry for an item defined in game data rather than in the store. Init copies the id, price,
 * name and description into properties, shows the reward amount and first-time bonus, and forwards
 * buy clicks as BuyButtonClicked carrying the item. The price is always labeled in hard currency,
 * and first-time status is looked up by the item's own id.
 */
using System;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Hope.PlayerManagement;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopSoftCurrencyItem : BaseShopItem
    {
        public event Action<ShopSoftCurrencyItem> BuyButtonClicked;
        public string ItemID { get; private set; }
        public long Price { get; private set; }
        public string Name { get; private set; }
        public string ItemDesc { get; private set; }
        public CurrencyID CurrencyID { get; private set; }
        public bool IsFirstTime { get; private set; }

        [SerializeField, NotNull] private Image firstTimePurchaseImg;
        [SerializeField, NotNull] private Text extraAmountText;
        
        public void Init(GameDataSoftCurrencyShop item)
        {
            // Clearing both events first means repeated Init calls keep a single buy handler.
            ClearEvent();
            buyButton.ClearEvent();

            ItemID = item.ItemID;
            Price = item.Price;
            Name = item.ItemName;
            ItemDesc = item.ItemDesc;

            buyButton.ButtonClicked += OnClickBuy;
            
            // Every item of this kind is priced, displayed and exposed in hard currency.
            CurrencyID = CurrencyID.HardCurrency;
            buyButton.SetPrice(Price, CurrencyID);
            SetItemIcon(ResourceManager.Instance.LoadAsset<Sprite>(item.IconPath));
            
            itemMessage.text = $"x{item.RewardAmount}";
            extraAmountText.text = $"+{item.FirstTimeExtra}";
            // Keyed by ItemID, the same id exposed on this item.
            IsFirstTime = CurrentPlayer.Data.IsFirstTimePurchase(item.ItemID);
            FirstTimePurchaseActiveStatus(IsFirstTime);
        }
        
        public void ClearEvent()
        { BuyButtonClicked = null;}

        /// <summary>
        /// Shows or hides the bonus badge and the bonus amount together.
        /// </summary>
        private void FirstTimePurchaseActiveStatus(bool status)
        {
            firstTimePurchaseImg.gameObject.SetActive(status);
            extraAmountText.gameObject.SetActive(status);
        }
        
        private void OnClickBuy()
        {
            BuyButtonClicked?.Invoke(this);
        }
    }
}
