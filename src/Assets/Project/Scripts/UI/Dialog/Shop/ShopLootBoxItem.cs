/*
 * Shop entry for a loot box package sold for hard currency, showing amount, icon and price, with
 * an info button that opens the loot box details dialog.
 */
using System;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopLootBoxItem : BaseShopItem
    {
        public event Action<ShopLootBoxItem> BuyButtonClicked;
        [SerializeField] [NotNull] HopeButton infoButton;
        [SerializeField] [NotNull] GameObject amountObject;
        public GameDataLootbox LootBoxData { get; private set; }
        public long Price { get; private set; }
        public long Amount { get; private set; }
        public CurrencyID CurrencyID { get; private set; }

        public void Init(GameDataLootbox lootBoxData, long amount, long packagePrice, Sprite sprite)
        {
            Debug.Assert(infoButton!=null,"InfoButton cannot be null");
            LootBoxData = lootBoxData;
            Amount = amount;
            Price = packagePrice;
            buyButton.ButtonClicked += OnClickBuy;
            infoButton.ButtonClicked += OnClickLootBoxInfoButton;
            SetItemIcon(sprite);
            // An amount of 5 shows as x5; the object holding the amount is shown only for amounts
            // above 1.
            SetMessage($"x{amount}");
            amountObject.SetActive(amount > 1 ? true : false);
            CurrencyID = CurrencyID.HardCurrency;
            buyButton.SetPrice(Price, CurrencyID);
        }

        /// <summary>
        /// Passes this item so a listener can read LootBoxData, Amount, Price and CurrencyID.
        /// </summary>
        void OnClickBuy()
        {
            BuyButtonClicked?.Invoke(this);
        }
        
        void OnClickLootBoxInfoButton()
        {
            // The dialog is built from the stored LootBoxData, so Init must have run first.
            var lootBoxInfoDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<LootBoxInfoDialog>();
            lootBoxInfoDialog.Init(LootBoxData);
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(lootBoxInfoDialog);
        }
    }
}
