/*
 * Handles the end of a store purchase: unless the user cancelled, it opens an IAP response dialog
 * and then either applies the server's purchase payload to the local player or logs the failure
 * and shows an error. A successful payload is routed by the product's purchase location.
 * Currency-shop items show a currency reward. Special packages first add their loot boxes, cards
 * and equipment and then show a promotion reward. OnPostProcessDone is raised at the end of every
 * call, cancelled or not, so listeners can react to any outcome.
 */
using System;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.Log;
using TaltaTix.Purchase;
using TaltaTix.Store;
using TaltaTix.Store.Model;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Purchase
{
    public static class StorePurchaseDoneHandler
    {
        public static event Action OnPostProcessDone;

        public static void OnPurchaseDone(PurchaseResult result, GameProduct gameProduct)
        {
            // A user cancellation skips the dialog entirely; success and every other failure
            // reason get the response dialog.
            if (result.errorReason != UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled)
            {
                IAPResponseDialog iapDialog = MonoSingleton<TaltaTix.Dialog.DialogManager>.Instance.Factory.Create<IAPResponseDialog>();
                MonoSingleton<TaltaTix.Dialog.DialogManager>.Instance.ShowDialog(iapDialog);

                if (result.success)
                {UpdatePlayerPurchaseData(result.payload as StoreResponseModel, gameProduct, iapDialog);
                }
                else
                {
                    ValriVex.LogError(Log.LogChannel.InAppPurchase, string.Format("Purchase failed: Code:{0} | Message:{1}", result.errorReason, result.errorMessage));
                    iapDialog.ShowErrorPopup();
                }
            }

            // Raised after the dialog work, including for cancellations; the null check avoids
            // invoking the event when nothing is subscribed.
            if (OnPostProcessDone != null)
            {
                OnPostProcessDone();
            }
        }

        private static void UpdatePlayerPurchaseData(StoreResponseModel payloadData, GameProduct product, IAPResponseDialog dialog)
        {
            // Balances are captured before UpdatePlayerProfile replaces the profile, so
            // ShowPromotionReward receives the pre-purchase amounts alongside the payload.
            long oldSoftCurrency = CurrentPlayer.Profile.SoftCurrency;
            long oldHardCurrency = CurrentPlayer.Profile.HardCurrency;
            bool isFirstTimeOffer = payloadData.FirstTimeOffer != null;

            payloadData.SetupNewItemList();
            CurrentPlayer.UpdatePlayerProfile(payloadData.User, true);

            // Location is stored as an int and compared against the PurchaseLocation enum values;
            // any location other than the two handled ones logs an error and shows the error
            // popup.
            if (product.Location == (int)PurchaseLocation.CurrencyShop)
            {
                MonoSingleton<HopeAnalytics>.Instance.Shop.LogBuyHardCurrency(product, isFirstTimeOffer);
                dialog.ShowCurrencyReward(product);
            }
            else if (product.Location == (int)PurchaseLocation.SpecialPackage)
            {
                MonoSingleton<HopeAnalytics>.Instance.Shop.LogBuySpecialPackage(product, isFirstTimeOffer);
                // Each reward collection is optional in the payload and is applied only when
                // present.
                if (payloadData.LootBoxes != null)
                {
                    Singleton<LootBoxManager>.Instance.AddMultipleLootBoxes(payloadData.LootBoxes);
                }

                if (payloadData.Cards != null)
                {
                    GameAuthentication<PlayerData, GameData>.Instance.PlayerData.UpdatePlayerCardData(payloadData.Cards);
                }

                if (payloadData.Equipments != null)
                {
                    GameAuthentication<PlayerData, GameData>.Instance.PlayerData.UpdatePlayerEquipmentData(payloadData.Equipments);
                }

                dialog.ShowPromotionReward(payloadData, oldSoftCurrency, oldHardCurrency);
            }
            else
            {
                ValriVex.LogError(Log.LogChannel.InAppPurchase, string.Format("Invalid product type given {0}", product.Location));
                dialog.ShowErrorPopup();
            }

            // The first-time offer is recorded whichever branch ran above, including the
            // invalid-location one.
            if (payloadData.FirstTimeOffer != null) { GameAuthentication<PlayerData, GameData>.Instance.PlayerData.UpdateFirstOfferItem(payloadData.FirstTimeOffer); }
        }
    }
}
