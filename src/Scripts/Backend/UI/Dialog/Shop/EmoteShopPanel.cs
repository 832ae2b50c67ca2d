/*
 * Lists every emote in game data as items in a curved layout and routes each item's buy click to
 * BuyEmote, which confirms the purchase, checks hard currency and buys through the player's emote
 * manager. An offer countdown in timerText is computed from server time; Update checks it only
 * while no purchase or listing is in progress and at least refreshInterval seconds after the last
 * check, and rebuilds the list once the time has run out. Each purchase path resets
 * lastRefreshTime to DateTime.MinValue so the next check is due at once. Inventory additions
 * refresh the matching icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

using TaltaTix.Backend;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.Shop;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Utilities;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.Hope.Analytics;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.UI.Shop
{
    public class EmoteShopPanel : BaseShopPanel
    {
        #region Inspector Fields

        [SerializeField]
        private Text timerText;
        [SerializeField]
        private Transform itemContentTransform;

        [SerializeField]
        private EmotesShopCurveItemController curveItemController;
        [SerializeField]
        private CurveHorizontalLayoutController curveController;

        #endregion

        /// <summary>
        /// Minimum number of seconds, in server time, between countdown checks in Update.
        /// </summary>
        private const float refreshInterval = 5.0f;

        /// <summary>
        /// Server-time moment when the current offer ends; RefreshRemainingTime measures against
        /// it.
        /// </summary>
        private DateTime offerTimeEnd;
        private DateTime lastRefreshTime;
        private bool isBuying;
        /// <summary>
        /// Starts true, so Update skips checks until this flag is cleared.
        /// </summary>
        private bool isRequesting = true;

        private GetEmoteShopRequest getEmoteShopRequest;

        /// <summary>
        /// Icons currently shown, searched by OnEmoteAdd to refresh the one whose emote was just
        /// added.
        /// </summary>
        private List<EmoteIconUI> emoteIconUIList = new List<EmoteIconUI>();

        public override ShopPanelType GetPanelType()
        {
            return ShopPanelType.Emotes;
        }

        public override string GetTitle()
        {
            return LocalizationKeyExtension.Get("shop/emotes-shop-panel/title");
        }

        public override void Select()
        {
            shopDialog.SetNPC(NPC.Commander.GetNPCData(), false);
        }

        /// <summary>
        /// Calls RefreshRemainingTime, so it also updates the timer text and lastRefreshTime as a
        /// side effect.
        /// </summary>
        public bool IsOfferTimeEnd()
        {
            return RefreshRemainingTime() <= TimeSpan.Zero;
        }

        #region Unity Events

        private void Start()
        {
            curveController.Init(shopDialog.Curve);
            RefreshDialogItems();
            PlayerManagement.CurrentPlayer.EmoteManager.Inventory.EmoteAdded += OnEmoteAdd;
        }

        /// <summary>
        /// DateTime.MinValue makes the elapsed time huge, so the next Update that passes the other
        /// flags checks at once.
        /// </summary>
        private void OnEnable()
        {
            lastRefreshTime = DateTime.MinValue;
        }

        /// <summary>
        /// Clears any pending request callback so a late response does not reach a destroyed panel,
        /// and unsubscribes from the inventory only while a current player still exists.
        /// </summary>
        private void OnDestroy()
        {
            if (getEmoteShopRequest != null)
            {
                getEmoteShopRequest.ClearResponseCallback();
            }

            if (PlayerManagement.CurrentPlayer.Exists)
            {
                PlayerManagement.CurrentPlayer.EmoteManager.Inventory.EmoteAdded -= OnEmoteAdd;
            }
        }

        /// <summary>
        /// Elapsed time is measured in server time. For example, if the last check was 6 seconds of
        /// server time ago, 6 is more than 5 and a check runs, provided no purchase or listing is
        /// in progress.
        /// </summary>
        private void Update()
        {
            var diff = TimeManager.ConvertTimestampToDateTime(BackendService.Instance.ServerTime) - lastRefreshTime;
            if (!isBuying && !isRequesting && diff.TotalSeconds > refreshInterval)
            {
                RefreshRemainingTime();
                if (IsOfferTimeEnd())
                {
                    RefreshDialogItems();
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// isBuying suspends the Update checks for the whole purchase flow. Every exit path clears
        /// it and resets lastRefreshTime so checking resumes immediately.
        /// </summary>
        public void BuyEmote(GameDataEmote emote)
        {
            isBuying = true;
            var emotePrice = emote.HardCurrencyPrice;
            var emoteID = emote.ID;

            var title = LocalizationKeyExtension.Get("shop/emote/purchase-title");
            var message = LocalizationKeyExtension.Get("shop/emote/purchase-message");

            shopDialog.ShowPurchasePopup(title, message, emotePrice, CurrencyID.HardCurrency, (success) =>
            {
                if (!success)
                {
                    isBuying = false;
                    lastRefreshTime = DateTime.MinValue;
                    return;
                }
                // The balance is checked after the user confirms; a short balance opens the
                // not-enough-currency popup tagged as an emote purchase.
                if (!PlayerManagement.CurrentPlayer.Player.IsEnoughCurrency(emotePrice, CurrencyID.HardCurrency))
                {
                    isBuying = false;
                    lastRefreshTime = DateTime.MinValue;
                    shopDialog.ShowCurrencyNotEnoughPopup(AnalyticsEnum.PurchaseType.BuyEmote, emoteID, emotePrice, CurrencyID.HardCurrency);
                    SoundManager.Instance.Play(SoundIDs.GeneralClick.Path);
                    return;
                }

                LoadingOverlay.ShowLoading();
                PlayerManagement.CurrentPlayer.EmoteManager.PurchaseEmote(emoteID, emote.HardCurrencyPrice, (result) =>
                {
                    isBuying = false;
                    lastRefreshTime = DateTime.MinValue;
                    LoadingOverlay.LoadingFinish();
                });
                // Plays right after the purchase is sent, before its result callback arrives.
                PlaySpendCurrencySound(CurrencyID.HardCurrency);
            });
        }

        /// <summary>
        /// Matches the added emote's GameDataID with an icon's emote ID; nothing happens when the
        /// emote is not listed.
        /// </summary>
        private void OnEmoteAdd(PlayerEmote emote)
        {
            var iconUI = emoteIconUIList.Find(x => x.GameDataEmote.ID == emote.GameDataID);
            if (iconUI != null)
                iconUI.RefreshUI();
        }

        /// <summary>
        /// Clears old items first, then fills the model with the ID of every emote in game data, in
        /// game data order, and builds one item per ID.
        /// </summary>
        private void RefreshDialogItems()
        {
            curveItemController.Clear();
            emoteIconUIList.Clear();

            isRequesting = true;
            GetEmoteShopModel shopModel = new GetEmoteShopModel();
            shopModel.EmoteShopItems = GameAuthentication<PlayerData, GameData>.Instance.GameData.Emotes.Select(x => x.ID).ToArray();
            CreateShopItems(shopModel.EmoteShopItems);
        }

        /// <summary>
        /// On success the items from the response are created and the offer end is set from the
        /// current server time. For example, a TimeRemaining of 3600 puts the end one hour after
        /// now.
        /// </summary>
        private void OnGetEmoteResponse(Response response)
        {
            if (!response.IsSuccess)
            {
                HopeDialogHelper.ShowResponseError(response);
                return;
            }

            var successResponse = (ResponseSuccess)response;

            var model = (GetEmoteShopModel)successResponse.ModelData;
            CreateShopItems(model.EmoteShopItems);
            offerTimeEnd = TimeManager.ConvertTimestampToDateTime(BackendService.Instance.ServerTime) + TimeSpan.FromSeconds(model.TimeRemaining);

            RefreshRemainingTime();
        }

        /// <summary>
        /// Stamps lastRefreshTime and returns offerTimeEnd minus the current server time. The
        /// result is zero or negative once the offer has ended.
        /// </summary>
        private TimeSpan RefreshRemainingTime()
        {
            lastRefreshTime = TimeManager.ConvertTimestampToDateTime(BackendService.Instance.ServerTime);
            var timeLeft = offerTimeEnd - TimeManager.ConvertTimestampToDateTime(BackendService.Instance.ServerTime);
            timerText.text = TimeFormat.Format(timeLeft, TimeFormat.Component.Auto, 2);

            return timeLeft;
        }

        /// <summary>
        /// All IDs are resolved to game data entries first. Each entry then gets an item whose buy
        /// click calls BuyEmote, and the item is recorded for OnEmoteAdd lookups.
        /// </summary>
        private void CreateShopItems(string[] emoteIDs)
        {
            List<GameDataEmote> emotes = new List<GameDataEmote>();
            foreach (var id in emoteIDs)
            {
                emotes.Add(GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataEmoteById(id));
            }
            foreach (var itemEmote in emotes)
            {
                var emoteIcon = curveItemController.CreateNewItem();
                emoteIcon.ClickedBuyButton += icon => BuyEmote(icon.GameDataEmote);
                emoteIcon.Init(itemEmote, this);
                emoteIconUIList.Add(emoteIcon);
            }
        }
        #endregion
    }
}
