/*
 * Wraps a button, a price label and a currency icon behind one click event for shop views. Awake
 * relays the inner button's click, so callers subscribe to ButtonClicked here; the numeric
 * SetPrice looks up the currency sprite in game data and hands text and sprite to the string
 * overload.
 */
using System;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopBuyButton : MonoBehaviour
    {
        [SerializeField]
        private HopeButton buyButton;

        [SerializeField]
        private Text priceText;

        [SerializeField]
        private Image currencyIcon;

        [SerializeField]
        private Image buttonImage;

        public event Action ButtonClicked;

        private void Awake()
        {
            // The lambda reads ButtonClicked at click time, so handlers added or cleared later
            // still take effect.
            buyButton.ButtonClicked += () => ButtonClicked?.Invoke();
        }

        public void SetPrice(long price, CurrencyID currencyID)
        {
            Debug.Assert(priceText != null, "Price text not assigned");
            Debug.Assert(currencyIcon != null, "Currency icon not assigned");

            // N0 groups digits with no decimals in the current culture, e.g. 1234567 becomes
            // "1,234,567" where commas group.
            SetPrice(price.ToString("N0"), GameAuthentication.Instance.GameData.GetGameDataCurrencyByID(currencyID).GetCurrencySprite());
        }

        public void ClearEvent()
        {
            // Drops every subscriber at once; the inner button is still relayed, so a click
            // afterwards invokes nothing until a handler is added.
            ButtonClicked = null;
        }

        public void SetPrice(string price, Sprite sprite)
        {
            Debug.Assert(priceText != null, "Price text not assigned");
            Debug.Assert(currencyIcon != null, "Currency icon not assigned");

            priceText.text = price;
            currencyIcon.sprite = sprite;
        }

        /// <summary>
        /// Changes only the text; the currency icon keeps whatever sprite it had.
        /// </summary>
        public void SetPrice(string price)
        {
            Debug.Assert(priceText != null, "Price text not assigned");

            priceText.text = price;
        }

        public void SetButtonImage(Sprite sprite)
        {
            buttonImage.sprite = sprite;
        }

        public void SetInteractable(bool isInteractable)
        {
            buyButton.interactable = isInteractable;
        }
    }
}
