/*
 * Popup announcing currency the player receives. One initializer takes soft currency amounts
 * directly; the other takes a store product whose reward is parsed from its JSON payload. Both
 * share Setup, which sets the title, stores the callback and wires the button, and both show the
 * bonus icon and amount only for a first-time purchase. Pressing the button reports true to the
 * callback and then closes the popup.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Store.Model;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopReceiveCurrencyPopup : BaseShopPopup
    {
        [SerializeField] private Text titleText;
        [SerializeField] private HopeButton button;
        [SerializeField] private Text amountText;
        [SerializeField] private Image mainIcon;
        [SerializeField] private Image firstTimeIcon;
        [SerializeField] private Text extraAmountText;

        private Action<bool> answerCallback;

        /// <summary>
        /// The caller supplies every value, including whether this is a first purchase.
        /// </summary>
        public void InitSoftCurrency(int rewards, int extraRewards, Sprite image, bool isFirstTime, string title, Action<bool> answerCallback)
        {
            Debug.Assert(amountText != null, "Amount text is not assigned");

            Setup(title, answerCallback);
            mainIcon.sprite = image;
            amountText.text = $"x{rewards}";
            extraAmountText.text = $"+{extraRewards}";
            extraAmountText.gameObject.SetActive(isFirstTime);
            firstTimeIcon.gameObject.SetActive(isFirstTime);
        }
        
        public void InitHardCurrency(GameProduct product, string title, Sprite sprite, Action<bool> answerCallback)
        {
            Debug.Assert(amountText != null, "Amount text is not assigned");

            Setup(title, answerCallback);
            // The payload JSON is read into ProductReward, which supplies the amount and the
            // first-time bonus.
            ProductReward data = JsonConvert.DeserializeObject<ProductReward>(product.Payload);
            mainIcon.sprite = sprite;
            amountText.text = $"x{data.HardCurrency}";
            extraAmountText.text = $"+{data.FirstTimeExtra}";
            // The check runs when the popup is filled, so it reflects the player's purchase record
            // at that moment.
            bool isFristTime = CurrentPlayer.Data.IsFirstTimePurchase(product.GetStoreProductID());
            extraAmountText.gameObject.SetActive(isFristTime);
            firstTimeIcon.gameObject.SetActive(isFristTime);
        }
        
        private void Setup(string title, Action<bool> answerCallback)
        {
            Debug.Assert(titleText != null, "Title text is not assigned");
            Debug.Assert(button != null, "Button is not assigned");

            titleText.text = title;
            this.answerCallback = answerCallback;

            button.ButtonClicked += () => OnButtonClick(true);
        }
        
        /// <summary>
        /// The callback runs before Close, and this class only ever passes true.
        /// </summary>
        private void OnButtonClick(bool answer)
        {
            answerCallback?.Invoke(answer);
            Close();
        }


    }
}
