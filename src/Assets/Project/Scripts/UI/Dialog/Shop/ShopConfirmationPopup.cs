/*
 * Confirmation popup for shop actions. It shows a title and message, optionally a price with its
 * currency icon, and reports a yes or no answer through a callback. Both Init methods go through
 * Setup, which wires the buttons. The first answer runs the callback and closes the popup, and
 * later clicks are ignored.
 */
using System;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopConfirmationPopup : BaseShopPopup
    {
        [SerializeField] Text titleText;
        [SerializeField] Text messageText;

        [SerializeField] Text priceText;

        [SerializeField] Text yesButtonText;
        [SerializeField] Text noButtonText;

        [SerializeField] Image currencyIcon;

        [SerializeField] HopeButton yesButton;
        [SerializeField] HopeButton noButton;
        Action<bool> answerCallback;
        bool confirmed;

        public void InitPurchase(string title, string message, long price, CurrencyID currencyId,
            Action<bool> answerCallback)
        {
            Setup(title, message, answerCallback, true);
            // N0 prints the whole number with the current culture's group separators, for example
            // 12500 as 12,500.
            priceText.text = price.ToString("N0");
            currencyIcon.sprite = GameAuthentication.Instance.GameData.GetGameDataCurrencyByID(currencyId)
                .GetCurrencySprite();
        }

        /// <summary>
        /// Same popup without a price: Setup hides the price text and the currency icon.
        /// </summary>
        public void InitMessage(string title, string message, Action<bool> answerCallback)
        {
            Setup(title, message, answerCallback, false);
        }

        public void SetYesButtonText(string text)
        {
            Debug.Assert(yesButtonText != null, "No Button's text not assigned");

            yesButtonText.text = text;
        }

        public void SetNoButtonText(string text)
        {
            Debug.Assert(noButtonText != null, "No Button's text not assigned");

            noButtonText.text = text;
        }

        public void SetActiveYesButton(bool isActive)
        {
            yesButton.gameObject.SetActive(isActive);
        }

        public void SetActiveNoButton(bool isActive)
        {
            noButton.gameObject.SetActive(isActive);
        }

        public void SetButtonsSound(SoundIDs yesButtonSFX, SoundIDs noButtonSFX)
        {
            yesButton.SetTargetSound(yesButtonSFX);
            noButton.SetTargetSound(noButtonSFX);
        }

        /// <summary>
        /// Asserts every referenced widget because the price text and icon are toggled even for
        /// plain messages. Each call adds another pair of click handlers, and the confirmed flag
        /// keeps the answer to one.
        /// </summary>
        void Setup(string title, string message, Action<bool> answerCallback, bool isShowPrice)
        {
            Debug.Assert(titleText != null, "Title text is not assigned");
            Debug.Assert(messageText != null, "Message text is not assigned");
            Debug.Assert(yesButton != null, "YesButton is not assigned");
            Debug.Assert(noButton != null, "NoButton is not assigned");
            Debug.Assert(priceText != null, "Price text is not assigned");
            Debug.Assert(currencyIcon != null, "Currency icon is not assigned");
            titleText.text = title;
            messageText.text = message;
            this.answerCallback = answerCallback;
            yesButton.ButtonClicked += () => OnAnswer(true);
            noButton.ButtonClicked += () => OnAnswer(false);
            priceText.gameObject.SetActive(isShowPrice);
            currencyIcon.gameObject.SetActive(isShowPrice);
        }

        /// <summary>
        /// confirmed is set before the callback and never cleared, so one popup answers once even
        /// if both buttons fire. Close runs after the callback, so the callback sees the popup
        /// still open.
        /// </summary>
        void OnAnswer(bool answer)
        {
            if (confirmed) return;
            confirmed = true;
            answerCallback.InvokeIfNotNull(answer);
            Close();
        }
    }
}
