/*
 * Skill shop tab with two sections. Loot boxes are built once from game data for the player's PVP
 * rank. A daily list of cards is fetched from the backend and fetched again when a countdown to
 * the server's reset time runs out. Both kinds of buy button go through the dialog's purchase
 * popup, then a local currency check, then a backend request whose response updates the player and
 * shows the result. The countdown is ticked from Update, and a pending card-list request has its
 * callback cleared on destroy so a late response does not reach the destroyed panel.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Shop.Requests;
using TaltaTix.Hope.UI.Common;
using TaltaTix.ResourceMamanagement;
using System;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Utilities;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.UI.Shop
{
    public class SkillShopPanel : BaseShopPanel
    {
        [Header("Loot Box")]
        [SerializeField] private Text lootBoxHeaderText = null;
        [SerializeField] private Transform lootBoxContentPanel = null;
        [SerializeField] private ShopLootBoxItem shopLootBoxItem = null;

        [Header("Daily Offer")]
        [SerializeField] private Text resetTimerText = null;
        [SerializeField] private Text timerText = null;
        [SerializeField] private Text dailyOfferHeaderText = null;
        [SerializeField] private Transform dailyOfferPanel = null;
        [SerializeField] private SkillShopCardItem skillShopCardItem = null;

        /// <summary>
        /// Base asset path; CreateLootBoxItem appends a 1-based index, so the first box loads
        /// CardLootBox1 and the second CardLootBox2.
        /// </summary>
        private const string lootBoxSpritePath = "AssetBundles/UI/LootBox/ShopLootBox/CardLootBox";

        private List<ShopLootBoxItem> looBoxItems = new List<ShopLootBoxItem>();
        private List<SkillShopCardItem> cardItems = new List<SkillShopCardItem>();
        private GameDataLootbox gameDataLootBox;
        /// <summary>
        /// Set while a card-list request is in flight and reset to null when its response arrives,
        /// so OnDestroy knows whether a callback is still pending.
        /// </summary>
        private GetCardShopRequest getCardRequest = null;
        private CountdownTimer countdownTimer = new CountdownTimer();

        public override ShopPanelType GetPanelType()
        {
            return ShopPanelType.Skill;
        }

        public override string GetTitle()
        {
            return "shop/skill-shop-panel/title".Get();
        }

        public override void Select()
        {
            // The NPC is set on every selection because the dialog's NPC panel is shared between
            // tabs.
            shopDialog.SetNPC(NPC.WeaponMaster.GetNPCData());
            SetTimerText();
        }

        private void RefreshDisplayItems()
        {
            GetCardShopRequest.Params p = new GetCardShopRequest.Params()
            {
                PlayerID = CurrentPlayer.Data.User.PlayerId,
            };

            getCardRequest = new GetCardShopRequest(p, (Response response) =>
            {
                // Cleared first so OnDestroy no longer sees a pending request.
                getCardRequest = null;
                OnGetCardResponse(response);
            });

            BackendService.Instance.SendRequest(getCardRequest);
        }

        private void OnGetCardResponse(Response response)
        {
            if (!response.IsSuccess)
            {
                var errorResponse = (ResponseError)response;
                // On failure the current card items stay as they are and the countdown is not
                // restarted.
                HopeDialogHelper.ShowMessage(string.Format("Error:{0}", errorResponse.StatusCode), errorResponse.ExceptionMessage);
                return;
            }

            var successResponse = response as ResponseSuccess;
            var responseModel = successResponse.ModelData as GetCardShopResponse;

            // Old items are destroyed and the list emptied, so a refresh replaces the whole daily
            // list instead of appending to it.
            foreach (var item in cardItems)
            {
                Destroy(item.gameObject);
            }

            cardItems.Clear();

            foreach (var item in responseModel.CardItems)
            {
                var cardData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCardById(item.CardID);
                CreateCardItem(cardData, item.Bought);
            }

            // Reset time is the server's current time plus TimeRemaining seconds; for example,
            // 3600 gives a reset one hour after server time.
            var resetDate = BackendService.Instance.ServerDateTime.AddSeconds(responseModel.TimeRemaining);
            countdownTimer.StartCountdown(resetDate);
        }

        private void CreateCardItem(GameDataCard gameDatacard, bool purchased)
        {
            SkillShopCardItem displayCardItem = Instantiate(skillShopCardItem, dailyOfferPanel);
            displayCardItem.Init(shopDialog, gameDatacard, purchased);
            // Binds to the card overload of OnBuyButtonClicked.
            displayCardItem.BuyButtonClicked += OnBuyButtonClicked;
            cardItems.Add(displayCardItem);
        }
        private void OnBuyButtonClicked(SkillShopCardItem item)
        {
            // Cards already at their collecting limit are refused before any popup or request.
            if (item.HasReachedCollectingLimit)
            {
                HopeDialogHelper.ShowMessage(
                    "shop/skill/failed-to-purchase-maximum-duplicate-title".Get(),
                    "shop/skill/failed-to-purchase-maximum-duplicate-message".Get());
                return;
            }

            string title = "shop/skill-shop-panel/title".Get();
            string message = string.Format("shop/skill-shop-panel/confirm/description".Get(), item.Data.NPCRandomAmount);
            // Whether this is a new card is decided at click time from the inventory and carried
            // through to the result popup and analytics.
            bool unlockNewCard = CurrentPlayer.CardManager.Inventory.GetCard(item.Data.ID) == null;

            shopDialog.ShowPurchasePopup(title, message, item.Data.PriceSoftCurrency, CurrencyID.SoftCurrency, (success) =>
            {
                if (!success)
                {
                    return;
                }

                long itemCost = item.Data.PriceSoftCurrency;

                // Balance is checked locally after confirmation; the user in the backend response
                // then replaces the profile.
                if (CurrentPlayer.Player.IsEnoughCurrency(itemCost, CurrencyID.SoftCurrency))
                {
                    PurchaseCard(item, unlockNewCard, itemCost);
                   PlaySpendCurrencySound(CurrencyID.SoftCurrency);
                }
                else
                {
                    Singleton<SoundManager>.Instance.Play(SoundIDs.GeneralClick.Path, false, 1.0f);
                    shopDialog.ShowCurrencyNotEnoughPopup(AnalyticsEnum.PurchaseType.BuyCard, item.Data.ID, itemCost, CurrencyID.SoftCurrency);
                }
            });
        }

        private void PurchaseCard(SkillShopCardItem item, bool isUnlockNewCard, long softCurrencyCost)
        {
            int oldAmount = isUnlockNewCard ? 0 : CurrentPlayer.CardManager.Inventory.GetCard(item.Data.ID).Amount;

            PurchaseCardRequest.Params p = new PurchaseCardRequest.Params();
            p.PlayerID = CurrentPlayer.Profile.PlayerId;
            p.GameDataCardID = item.Data.ID;

            // The loading overlay is shown before sending and hidden as the first step of the
            // callback, for success and failure alike.
            LoadingOverlay.ShowLoading(true);

            PurchaseCardRequest request = new PurchaseCardRequest(p, (Response response) =>
            { 
                 LoadingOverlay.LoadingFinish();

                // A failed purchase only hides the loading overlay; the item stays active and no
                // player data changes.
                if (!response.IsSuccess)
                {
                    return;
                }

                item.SetItemActive(false);

                var successResponse = response as ResponseSuccess;
                PurchaseCardResponse modelData = successResponse.ModelData as PurchaseCardResponse;

                // The server's user and purchased card replace local state before the result popup
                // is shown.
                CurrentPlayer.UpdatePlayerProfile(modelData.User, true);
                CurrentPlayer.CardManager.UpdatePlayerCard(modelData.PurchasedCard);
                DisplayReceivedCardDialog(modelData.PurchasedCard, isUnlockNewCard);

                MonoSingleton<HopeAnalytics>.Instance.Shop.LogBuyDailyOfferCard(modelData.PurchasedCard, softCurrencyCost, isUnlockNewCard, item.Data.NPCRandomAmount);
            });

            BackendService.Instance.SendRequest(request);
        }

        private void DisplayReceivedCardDialog(PlayerCard card, bool isUnlockNewCard)
        {
            shopDialog.ShowCardPopup(card, isUnlockNewCard ? "shop/skill-shop-panel/unlock".Get() : "shop/skill-shop-panel/receive".Get());
            Singleton<SoundManager>.Instance.Play(SoundIDs.BuyCard.Path);
        }

        private void CreateLootBoxItem()
        {
            // Each shop entry for the category becomes one item; all items share the rank-based
            // gameDataLootBox loaded in Awake but carry their own amount and price.
            GameDataShopLootBox[] gameDataLootBoxes = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataShopLootBoxByCategory(LootBoxCategory.WeaponMasterSale);
            int index = 0;

            foreach (var shopLootBoxData in gameDataLootBoxes)
            {
                index++;
                ShopLootBoxItem newLootBoxItem = Instantiate(shopLootBoxItem);
                Sprite sprite = Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(lootBoxSpritePath + index);

                newLootBoxItem.Init(gameDataLootBox, shopLootBoxData.LootBoxAmount, shopLootBoxData.PriceHardCurrency, sprite);
                // Binds to the loot box overload of OnBuyButtonClicked.
                newLootBoxItem.BuyButtonClicked += OnBuyButtonClicked;
                newLootBoxItem.gameObject.transform.SetParent(lootBoxContentPanel, false);
                looBoxItems.Add(newLootBoxItem);
            }
        }
        private void OnBuyButtonClicked(ShopLootBoxItem lootBoxItem)
        {
            string title = "shop/lootbox/purchase-title".Get();
            string message = "shop/lootbox/purchase-message".Get();
            // The message's placeholder is filled with the number of boxes in the bundle.
            message = string.Format(message, lootBoxItem.Amount);
                    
            shopDialog.ShowPurchasePopup(title, message, lootBoxItem.Price, lootBoxItem.CurrencyID, (success) =>
            {
                if (!success)
                {
                    return;
                }
                // Unlike the card flow, the spend sound plays before the purchase starts, and the
                // currency comes from the item instead of being fixed to soft currency.
                if (CurrentPlayer.Player.IsEnoughCurrency(lootBoxItem.Price, lootBoxItem.CurrencyID))
                {
                    PlaySpendCurrencySound(lootBoxItem.CurrencyID);
                    PurchaseLootBoxes(lootBoxItem);
                }
                else
                {
                    Singleton<SoundManager>.Instance.Play(SoundIDs.GeneralClick.Path, false, 1.0f);
                  shopDialog.ShowCurrencyNotEnoughPopup(AnalyticsEnum.PurchaseType.BuyLootBox, lootBoxItem.LootBoxData.Id, lootBoxItem.Price, lootBoxItem.CurrencyID);
                }
            });
        }

        private void PurchaseLootBoxes(ShopLootBoxItem lootBox)
        {
            PurchaseLootBoxSkillShopRequest request =
                new PurchaseLootBoxSkillShopRequest(new PurchaseLootBoxRequest.Params()
                {
                    PlayerID = CurrentPlayer.Profile.PlayerId,
                    LootBoxID = lootBox.LootBoxData.Id,
                    Amount = lootBox.Amount
                });

            // LootBoxManager sends the request; on success the received boxes are displayed and
            // the purchase is logged with its amount and price.
            Singleton<LootBoxManager>.Instance.PurchaseLootBox(request,
                    (failure) =>
                     {
                         return;
                     },
                    (success) =>
                     {
                         Singleton<LootBoxManager>.Instance.DisplayReceivedLootBox(success.PlayerLootBoxes);
                         MonoSingleton<HopeAnalytics>.Instance.Shop.LogBuyLootBox(lootBox.LootBoxData, lootBox.Amount, lootBox.Price);
                     }
                );
        }

        private void Awake()
        {
            // Serialized references are asserted up front because the setup steps below use them
            // directly.
            Debug.Assert(lootBoxHeaderText != null, "LootBoxHeaderText cannot be null");
            Debug.Assert(lootBoxContentPanel != null, "LootBoxPanel cannot be null");
            Debug.Assert(shopLootBoxItem != null, "ShopLootBoxItem cannot be null");
            Debug.Assert(resetTimerText != null, "ResetTimerText cannot be null");
            Debug.Assert(timerText != null, "TimerText cannot be null");
            Debug.Assert(dailyOfferHeaderText != null, "DailyOfferHeaderText cannot be null");
            Debug.Assert(dailyOfferPanel != null, "DailyOfferPanel cannot be null");
            Debug.Assert(skillShopCardItem != null, "SkillShotCardItem cannot be null");

            // Must be looked up before CreateLootBoxItem, which passes it into every loot box
            // item.
            gameDataLootBox = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataLootBoxByCategoryAndRank(LootBoxCategory.WeaponMasterSale, CurrentPlayer.Profile.GetPVPRank().Rank);
            CreateLootBoxItem();
            // The card list is fetched once here; after that, only OnCountdownTimeFinished fetches
            // it again.
            RefreshDisplayItems();

            countdownTimer.TimeUpdated += OnCountdownTimeUpdated;
            countdownTimer.TimerFinished += OnCountdownTimeFinished;
            // Blank until the countdown reports its first update after a successful card response.
            resetTimerText.text = string.Empty;
        }

        private void OnCountdownTimeUpdated(TimeSpan countdownTime)
        {
            // Shows the remaining time using TimeFormat's automatic component choice with a count
            // of 2.
            resetTimerText.text = TimeFormat.Format(countdownTime, TimeFormat.Component.Auto, 2);
        }

        private void OnCountdownTimeFinished()
        {
            resetTimerText.text = string.Empty;
            // Expiry clears the label and fetches a fresh card list, which restarts the countdown
            // if the request succeeds.
            RefreshDisplayItems();
        }

        private void OnDestroy()
        {
            if(getCardRequest != null)
            {
                // Stops a response that arrives after destruction from running OnGetCardResponse
                // against destroyed objects.
                getCardRequest.ClearResponseCallback();
            }
            
        }

        private void Update()
        {
            // Unity calls Update only while the panel is active and enabled, and ShopDialog
            // deactivates unselected panels, so the countdown is ticked only while this tab is
            // shown.
            countdownTimer.UpdateTimer();
        }

        private void SetTimerText()
        {
            // The static label beside the countdown is set on each selection.
            timerText.text = "shop/skill-shop-panel/timer-reset".Get();
        }
    }
}
