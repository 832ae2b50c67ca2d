using System;
using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Clans.Tournament;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.UI.Common
{
    /// <summary>
    /// Helper class for creating common dialog such as confirmation dialog
    /// </summary>
    public static class HopeDialogHelper
    {
        /// <summary>
        /// Height removed from the top of a loading area when CreateLoadingArea is asked for top
        /// bar padding.
        /// </summary>
        private const float topBarHeight = 112f;

        /// <summary>
        /// <para>Create a modal dialog with title and message. And show dialog automatically</para>
        /// <para>You can use <b>DialogManager.DialogClosed</b> event to listen for close event</para>
        /// </summary>
        /// <param name="title">Dialog title string</param>
        /// <param name="message">Dialog message string</param>
        /// <param name="callback">Invoke on close dialog</param>
        /// <returns>A CommonDialog instance</returns>
        public static CommonModalDialog ShowMessage(string title, string message, Action callback = null)
        {
            CommonModalDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CommonModalDialog>();

            // The callback runs only when the dialog closes with a true result.
            dialog.InitMessage(title, message, (bool success) =>
            {
                if (success && callback != null)
                {
                    callback();
                }
            });

            dialog.SetYesButtonText("common/buttons/ok".Get("OK"));
            // Single-button dialog: only the Yes button, labelled OK, remains.
            dialog.SetActiveNoButton(false);

            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);

            return dialog;
        }

        /// <summary>
        /// <para>Create a confirmation dialog with title and message. And show dialog automatically</para>
        /// <para>You can use <b>DialogManager.DialogClosed</b> event to listen for close event</para>
        /// </summary>
        /// <param name="title">Dialog title string</param>
        /// <param name="message">Dialog message string</param>
        /// <param name="callback">Invoke on close dialog with dialog result 
        /// <para>true when Yes button pressed.</para><para>false when No button pressed</para></param>
        /// <returns>A CommonDialog instance</returns>
        public static CommonModalDialog ShowConfirmation(string title, string message, Action<bool> callback)
        {
            CommonModalDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CommonModalDialog>();

            dialog.InitMessage(title, message, (bool success) =>
            {
                // Unlike ShowMessage, the callback gets both outcomes, and null is allowed.
                if (callback != null)
                {
                    callback(success);
                }
            });

            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);

            return dialog;
        }

        /// <summary>
        /// Show confirmation dialog with message if player has insufficient fund.
        /// This method will track purchase funnel event if player has insufficient fund
        /// </summary>
        /// <param name="purchaseType">Type of purchase, using for analytic funnel event</param>
        /// <param name="productID">Product ID of purchase, using for analytic funnel event</param>
        /// <param name="productPrice">Product price in hard currency, using for analytic funnel event</param>
        /// <param name="currencyID">Currency ID to purchase this product</param>
        public static CommonModalDialog ShowCurrencyNotEnough(AnalyticsEnum.PurchaseType purchaseType, string productID, long productPrice, CurrencyID currencyID)
        {
            string currencyName = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCurrencyByID(currencyID).LocalizationName.Get();
            // The currency name fills the {0} placeholder in both the title and the message.
            string title = string.Format("common/dialog-helper/currency-not-enough/title".Get(), currencyName);
            string message = string.Format("common/dialog-helper/currency-not-enough/message".Get(), currencyName);

            // Declining only closes the dialog. Accepting opens a new shop on the bank tab.
            CommonModalDialog dialog = ShowConfirmation(title, message, (bool success) =>
            {
                if (!success)
                {
                    return;
                }

                ShopDialog shopDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ShopDialog>();
                shopDialog.SelectTab(ShopPanelType.Bank);
                MonoSingleton<DialogManager>.Instance.ShowDialog(shopDialog);
            });

            // The Yes label is changed after ShowConfirmation has already shown the dialog.
            dialog.SetYesButtonText("common/dialog-helper/currency-not-enough/button-get-more".Get());

            // The shortfall is logged whenever the dialog is shown, whatever the player answers.
            MonoSingleton<HopeAnalytics>.Instance.Shop.LogNotEnoughCurrency(purchaseType, productID, productPrice, currencyID);

            return dialog;
        }

        public static ShopDialog ShowBankShop()
        {
            // If the shop is on top, only the tab changes. If it is open lower down, CloseAll runs
            // with a predicate that excludes the shop itself. Otherwise a new shop is created on
            // the bank tab.
            ShopDialog shopDialog = MonoSingleton<DialogManager>.Instance.GetDialogByType<ShopDialog>();
            if (shopDialog != null && shopDialog == MonoSingleton<DialogManager>.Instance.GetTopDialog())
            {
                shopDialog.SelectTab(ShopPanelType.Bank);
            }
            else if (shopDialog != null)
            {
                MonoSingleton<DialogManager>.Instance.CloseAll(shopDialog, dialog => dialog != shopDialog);
                shopDialog.SelectTab(ShopPanelType.Bank);
            }
            else
            {
                shopDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ShopDialog>();
                shopDialog.SelectTab(ShopPanelType.Bank);
                MonoSingleton<DialogManager>.Instance.ShowDialog(shopDialog);
            }

            return shopDialog;
        }

        /// <summary>
        /// <para>Create a storytelling dialog.</para>
        /// <para>Call <b>PlayFadeInFadeOutAnimation()</b> method to play foreground fade in and fade out animation.</para> 
        /// </summary>
        /// <param name="story">Story/Narration text</param>
        /// <param name="canSkipStory">True if the player want to skip the story</param>
        /// <param name="callback">Invoke on close dialog</param>
        /// <returns>A storytelling dialog</returns>
        public static StorytellingDialog ShowStorytellingDialog(string story, bool canSkipStory, Action callback = null)
        {
            StorytellingDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<StorytellingDialog>();
            dialog.Init(story, canSkipStory);
            dialog.DialogClosed += (StorytellingDialog) =>
            {
                if (callback == null)
                {
                    return;
                }

                callback();
            };

            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
            return dialog;
        }

        /// <summary>
        /// Create loading area as a child of parent, loading area will be dsiplayed on fullscreen
        /// and will be destroyed when loading has been completed
        /// </summary>
        /// <param name="parent">Parent to be set loading overlay</param>
        /// <param name="topBarPadding">True if loading area should be occupy all screen except for a top bar</param>
        public static LoadingOverlay CreateLoadingArea(Transform parent, bool topBarPadding)
        {
            LoadingOverlay loading = LoadingOverlay.ShowLoading(true, parent);
            if (topBarPadding)
            {
                // Setting offsetMax to (0, -112) lowers the top edge by topBarHeight and leaves
                // the top bar uncovered. Any earlier right offset is also reset to 0.
                loading.GetComponent<RectTransform>().offsetMax = new Vector2(0f, -topBarHeight);
            }
          
            return loading;
        }

        /// <summary>
        /// Show error message from Response
        /// </summary>
        /// <param name="error">Response object from fetching server</param>
        public static CommonModalDialog ShowResponseError(Response error, Action callback = null)
        {         
            // Status 500 with the message "Timeout" gives "Error code: 500" and "Timeout" on the
            // next line.
            string message = string.Format("Error code: {0}\n{1}", error.StatusCode, error.ExceptionMessage);
            return ShowMessage("ERROR", message, callback);
        }

        public static void ShowTournamentDialog()
        {
            // The clan is checked first because PlayerClan is dereferenced below to read the
            // tournament data.
            if (Singleton<ClanSystem>.Instance.PlayerClan == null)
            {
                string message = "tournament/no-clan-popup-message".Get();
                string title = "tournament/no-clan-popup-title".Get();

                ShowMessage(title, message, null);
                return;
            }

            TournamentDataLiveOps currentTournamentData = Singleton<ClanSystem>.Instance.PlayerClan.TournamentManager.GetCurrentTournamentData();
            // No current tournament shows a message instead of the dialog.
            if (currentTournamentData == null)
            {
                string message = "tournament/coming-soon-message".Get();
                string title = "tournament/coming-soon-title".Get();

                ShowMessage(title, message, null);
                
                return;
            }

            TournamentDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<TournamentDialog>();
            // The dialog always opens on the overview tab.
            dialog.Init(currentTournamentData, TournamentTabType.Overview);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }
    }
}
