/*
 * Runs the blacksmith shop tab. In Awake it builds loot box entries from local game data and
 * requests the daily equipment offers from the game server; each response replaces the offer items
 * and starts a countdown to the next reset. Update ticks the countdown every frame, and when it
 * runs out the offers are requested again, which starts a new countdown. A buy click goes through
 * a purchase popup, a local currency check and, for equipment, an inventory space check before any
 * request is sent. Responses then update player data and show what was received.
 */
using System.Collections.Generic;

using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Shop;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Sound;
using TaltaTix.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

using UnityEngine;
using UnityEngine.UI;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;


namespace TaltaTix.Hope.UI.Shop
{
    public class WeaponShopPanel : BaseShopPanel
    {
        /// <summary>
        /// Prefix for loot box icons. GenerateLootBoxItems appends a 1-based position, so the
        /// second shop entry loads this prefix followed by 2.
        /// </summary>
        const string lootBoxSpritePath = "AssetBundles/UI/LootBox/ShopLootBox/WeaponLootBox";

        [Header("Loot Box")]
        [SerializeField]
        Text lootBoxHeader = null;

        [SerializeField]
        Transform lootBoxContent = null;

        [SerializeField]
        ShopLootBoxItem shopLootBoxItemPrefab;


        [Header("Daily offer")]
        [SerializeField]
        Text itemResetTimerText = null;

        [SerializeField]
        Text dailyOfferHeader = null;

        [SerializeField]
        Transform dailyContent = null;


        [SerializeField]
        ShopEquipmentItemUI shopEquipmentItemPrefab;


        [SerializeField]
        ShopReceivedEquipmentPopup receivedEquipmentPopupPrefab;

        /// <summary>
        /// Spawned entries are kept so offer items can be destroyed before a refresh lists new
        /// ones; loot box entries are built only once, in Awake.
        /// </summary>
        List<ShopLootBoxItem> shopLootBoxItems = new List<ShopLootBoxItem>();
        List<ShopEquipmentItemUI> shopEquipmentItems = new List<ShopEquipmentItemUI>();

        /// <summary>
        /// Loot box chosen by the player's PVP rank in Awake; every loot box entry sells this same
        /// box, in different amounts and at different prices.
        /// </summary>
        GameDataLootbox gameDataLootBox;


        /// <summary>
        /// Offer request still awaiting its response. Its callback sets this back to null, so it is
        /// non-null only while a response is pending.
        /// </summary>
        GetEquipmentShopRequest equipmentRequest;

        /// <summary>
        /// Driven by Update; its events refresh the timer text and trigger the next offer fetch.
        /// </summary>
        private CountdownTimer countdownTimer = new CountdownTimer();



        public override ShopPanelType GetPanelType ()
        {
            return ShopPanelType.Weapon;
        }


        public override string GetTitle ()
        {
            return LocalizationKeyExtension.Get("shop/weapon-shop-panel/title");
        }

        /// <summary>
        /// Shows the blacksmith NPC in the shared shop dialog when this tab is selected.
        /// </summary>
        public override void Select ()
        {
            shopDialog.SetNPC(NPC.Blacksmith.GetNPCData(), true);
        }


        void Awake ()
        {
            // Loot boxes come from local game data, while the offers need a server round trip that
            // ends in OnGetEquipmentResponse.
            GenerateLootBoxItems();
            RefreshDialogItems();

            countdownTimer.TimeUpdated += OnCountdownTimeUpdated;
            countdownTimer.TimerFinished += OnCountdownTimeFinished;
            // The text stays empty until the first successful offer response starts the countdown.
            itemResetTimerText.text = string.Empty;
        }

        void OnCountdownTimeUpdated (System.TimeSpan countdownTime)
        {
            itemResetTimerText.text = TimeFormat.Format(countdownTime);
        }

        /// <summary>
        /// Clears the text and fetches the next offers; their response starts a new countdown, so
        /// the cycle repeats at every reset.
        /// </summary>
        void OnCountdownTimeFinished ()
        {
            itemResetTimerText.text = string.Empty;
            RefreshDialogItems();
        }

        void OnDestroy ()
        {
            // Detaches the pending request's callback so a late response isn't handled by a
            // destroyed panel; finished requests are already null here.
            if (equipmentRequest != null)
            {
                equipmentRequest.ClearResponseCallback();
            }
        }


        void RefreshDialogItems ()
        {
            equipmentRequest = new GetEquipmentShopRequest(new GetEquipmentShopRequest.Params()
            {
                PlayerId = PlayerManagement.CurrentPlayer.Profile.PlayerId
            },
                (Response response) =>
                {
                    // Cleared before handling so OnDestroy only detaches requests that are still
                    // pending.
                    equipmentRequest = null;
                    OnGetEquipmentResponse(response);
                }
            );

            BackendService.Instance.SendRequest(equipmentRequest);
        }

        void OnGetEquipmentResponse (Response response)
        {
            // On failure, the existing offer items and countdown stay as they are and only an
            // error dialog is shown.
            if (!response.IsSuccess)
            {
                ResponseError errorResponse = (ResponseError)response;

                HopeDialogHelper.ShowMessage(
                    $"Error:{errorResponse.StatusCode}",
                    errorResponse.ExceptionMessage,
                    null
                );
                return;
            }

            ResponseSuccess successResponse = (ResponseSuccess)response;
            GetEquipmentShopModel model = (GetEquipmentShopModel)successResponse.ModelData;


            // Old entries are destroyed and the list emptied before rebuilding, so repeated
            // refreshes don't stack items.
            foreach (ShopEquipmentItemUI item in shopEquipmentItems)
            {
                Destroy(item.gameObject);
            }
            shopEquipmentItems.Clear();

            foreach (EquipmentShopItem equipmentShopItem in model.EquipmentShopItems)
            {
                // Items already bought are created inactive.
                CreateEquipmentItem(equipmentShopItem.ItemId, !equipmentShopItem.Bought);
            }

            // TimeRemaining counts seconds from server time: a value of 3600 sets the reset one
            // hour after ServerDateTime.
            System.DateTime resetTime = BackendService.Instance.ServerDateTime.AddSeconds(model.TimeRemaining);
            countdownTimer.StartCountdown(resetTime);
        }



        void GenerateLootBoxItems ()
        {
            // A single box is chosen from the BlacksmithSale category by the player's current PVP
            // rank; each shop entry below supplies only an amount and a hard-currency price.
            gameDataLootBox = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataLootBoxByCategoryAndRank(
                LootBoxCategory.BlacksmithSale,
                PlayerManagement.CurrentPlayer.Profile.GetPVPRank().Rank
            );

            GameDataShopLootBox[] gameDataShopLootBoxes = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataShopLootBoxByCategory(LootBoxCategory.BlacksmithSale);

            int numberIndex = 0;
            foreach (var shopLootBox in gameDataShopLootBoxes)
            {
                // Incremented before use, so icons are numbered from 1: the first entry loads the
                // prefix followed by 1.
                numberIndex++;
                Sprite icon = ResourceManager.Instance.LoadAsset<Sprite>($"{lootBoxSpritePath}{numberIndex}");
                ShopLootBoxItem item = Instantiate(shopLootBoxItemPrefab);

                item.Init(gameDataLootBox, shopLootBox.LootBoxAmount, shopLootBox.PriceHardCurrency, icon);
                item.BuyButtonClicked += OnClickBuyLootBox;
                // Passing false keeps the prefab's local layout under the content container
                // instead of keeping its world position.
                item.gameObject.transform.SetParent(lootBoxContent, false);
                shopLootBoxItems.Add(item);
            }
        }


        ShopEquipmentItemUI CreateEquipmentItem (string gameDataId, bool isItemActive)
        {
            // The game data ID from the offer is resolved to full equipment data; isItemActive
            // sets whether the entry can still be bought.
            ShopEquipmentItemUI dialogItem = Instantiate(shopEquipmentItemPrefab);
            dialogItem.Init(GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataEquipmentById(gameDataId), isItemActive);
            dialogItem.BuyButtonClicked += OnClickBuyEquipment;

            dialogItem.gameObject.transform.SetParent(dailyContent, false);

            shopEquipmentItems.Add(dialogItem);

            return dialogItem;
        }


        void OnClickBuyLootBox (ShopLootBoxItem item)
        {
            string title = LocalizationKeyExtension.Get("shop/lootbox/purchase-title");
            string message = LocalizationKeyExtension.Get("shop/lootbox/purchase-message");

            // The amount fills the localized message's placeholder; a false result means the
            // player declined, so nothing happens.
            shopDialog.ShowPurchasePopup(title, string.Format(message, item.Amount), item.Price, item.CurrencyID,  (bool success) =>
            {
                if (!success)
                {
                    return;
                }

                // Currency is checked on the client before any request; if the player is short, a
                // click sound plays and the not-enough popup is shown instead.
                if (!PlayerManagement.CurrentPlayer.Player.IsEnoughCurrency(item.Price, item.CurrencyID))
                {
                    SoundManager.Instance.Play(SoundIDs.GeneralClick.Path);
                    shopDialog.ShowCurrencyNotEnoughPopup(AnalyticsEnum.PurchaseType.BuyLootBox, item.LootBoxData.Id, item.Price, item.CurrencyID);
                    return;
                }

                // The spend sound plays before the request is made, so it plays whether or not the
                // server call then succeeds.
                PlaySpendCurrencySound(item.CurrencyID);
                PurchaseEquipmentLootBoxRequest request = new PurchaseEquipmentLootBoxRequest(new PurchaseLootBoxRequest.Params()
                {
                    PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                    Amount = item.Amount,
                    LootBoxID = item.LootBoxData.Id
                });

                // The first callback takes a ResponseError and shows it; the second takes the
                // parsed purchase result, displays the received boxes and logs the purchase.
                LootBoxManager.Instance.PurchaseLootBox(request,
                    (ResponseError error) =>
                    {
                        HopeDialogHelper.ShowMessage(
                            $"Error:{error.StatusCode}",
                            error.ExceptionMessage,
                            null
                        );
                    },
                    (PurchaseLootBoxModel lootBoxModel) =>
                    {
                        LootBoxManager.Instance.DisplayReceivedLootBox(lootBoxModel.PlayerLootBoxes);

                        //Analytics buy lootbox
                        HopeAnalytics.Instance.Shop.LogBuyLootBox(item.LootBoxData, item.Amount, item.Price);
                    }
                );
            });
        }


        void OnClickBuyEquipment (ShopEquipmentItemUI item)
        {
            string title = LocalizationKeyExtension.Get("shop/weapon-shop-panel/confirm/title");
            string description = LocalizationKeyExtension.Get("shop/weapon-shop-panel/confirm/description");
            shopDialog.ShowPurchasePopup(title, description, item.Price, item.CurrencyID, (bool success) =>
            {
                if (!success)
                {
                    return;
                }

                // Currency is checked first and free inventory space second; zero or negative free
                // space leads to the inventory upgrade offer instead of the purchase.
                if (!PlayerManagement.CurrentPlayer.Player.IsEnoughCurrency(item.Price, item.CurrencyID))
                {
                    shopDialog.ShowCurrencyNotEnoughPopup(AnalyticsEnum.PurchaseType.BuyEquipment, item.EquipmentData.ID, item.Price, item.CurrencyID);
                    SoundManager.Instance.Play(SoundIDs.GeneralClick.Path);
                    return;
                }
                else if (PlayerManagement.CurrentPlayer.EquipmentManager.GetInventoryFreeSpace() <= 0)
                {
                    this.UpgradeInventoryFlow();
                    SoundManager.Instance.Play(SoundIDs.GeneralClick.Path);
                    return;
                }

                // The overlay stays up until PurchaseEquipmentResponse calls LoadingFinish, on
                // success or failure.
                LoadingOverlay.ShowLoading(true);
                PurchaseEquipmentRequest request = new PurchaseEquipmentRequest(new PurchaseEquipmentRequest.Params()
                {
                    PlayerID = PlayerManagement.CurrentPlayer.Profile.PlayerId,
                    EquipmentID = item.EquipmentData.ID
                },
                result =>
                {
                    // The item's price is passed along only for the analytics log.
                    PurchaseEquipmentResponse(result, item.Price);
                });

                BackendService.Instance.SendRequest(request);

                PlaySpendCurrencySound(item.CurrencyID);

                // The entry is disabled as soon as the request is sent, without waiting for the
                // response.
                item.SetItemActive(false);
            });
        }

        /// <summary>
        /// Offers an inventory upgrade when the player has no free space. InventoryLevel indexes
        /// InventorySlots: with five entries the last index is 4, so level 4 shows the max-upgrade
        /// message, while level 2 offers entry 2's AddedSlot for its hard-currency price.
        /// </summary>
        void UpgradeInventoryFlow ()
        {
            int currentSlot = PlayerManagement.CurrentPlayer.Profile.InventoryLevel;

            GameDataInventorySlot maxSlotUpgrade = GameAuthentication<PlayerData, GameData>.Instance.GameData.InventorySlots[currentSlot];
            int maxSlotIndex = GameAuthentication<PlayerData, GameData>.Instance.GameData.InventorySlots.Length - 1;

            if (currentSlot == maxSlotIndex)
            {
                string headerKey = LocalizationKeyExtension.Get("inventory/max-upgrade-slot/title");
                string messageKey = LocalizationKeyExtension.Get("inventory/max-upgrade-slot/message");
                HopeDialogHelper.ShowMessage(headerKey, messageKey, null);
                return;
            }

            GameDataInventorySlot inventorySlot = GameAuthentication<PlayerData, GameData>.Instance.GameData.InventorySlots[currentSlot];
            long buyPrice = inventorySlot.HardCurrencyUpgradePrice;

            string title = LocalizationKeyExtension.Get("inventory/upgrade-slot/title");
            string message = string.Format(LocalizationKeyExtension.Get("inventory/upgrade-slot/message"), inventorySlot.AddedSlot);
            var dialog = HopeDialogHelper.ShowConfirmation(title, message, (bool result) =>
            {
                if (result)
                {
                    // Only hard currency is checked here, against the price read from the slot
                    // entry above.
                    if (!PlayerManagement.CurrentPlayer.Player.IsEnoughCurrency(buyPrice, CurrencyID.HardCurrency))
                    {
                        HopeDialogHelper.ShowCurrencyNotEnough(AnalyticsEnum.PurchaseType.UpgradeInventory, null, buyPrice, CurrencyID.HardCurrency);
                    }
                    else
                    {
                        // A failed upgrade response returns silently; on success a message and the
                        // spend sound follow.
                        PlayerManagement.CurrentPlayer.EquipmentManager.UpgradeInventorySlotRequest((Response response) =>
                        {
                            if (!response.IsSuccess)
                            {
                                return;
                            }

                            string successTitle = LocalizationKeyExtension.Get("inventory/upgrade-slot-success/title");
                            string successMessage = LocalizationKeyExtension.Get("inventory/upgrade-slot-success/message");
                            HopeDialogHelper.ShowMessage(successTitle, successMessage, null);
                            PlaySpendCurrencySound(CurrencyID.HardCurrency);
                        });
                    }
                }
            });
            // Shows the hard-currency price on the confirmation dialog after it has been opened.
            dialog.SetShowCurrency(buyPrice, CurrencyID.HardCurrency);
        }


        void PurchaseEquipmentResponse (Response response, long softCurrencyCost)
        {
            // Ends the overlay started in OnClickBuyEquipment before either branch runs.
            LoadingOverlay.LoadingFinish();

            if (!response.IsSuccess)
            {
                ResponseError errorResponse = (ResponseError)response;

                HopeDialogHelper.ShowMessage(
                    $"Error:{errorResponse.StatusCode}",
                    errorResponse.ExceptionMessage,
                    null
                );
                return;
            }

            var successResponse = (ResponseSuccess)response;
            PurchaseEquipmentModel model = (PurchaseEquipmentModel)successResponse.ModelData;


            // The returned user replaces the cached profile so balances reflect the purchase.
            PlayerManagement.CurrentPlayer.UpdatePlayerProfile(model.User, true);


            // The new equipment is appended to the cached player data, and the change event is
            // raised so listeners can update.
            GameAuthentication<PlayerData, GameData>.Instance.PlayerData.Equipments.Add(model.Equipment);
            GameAuthentication<PlayerData, GameData>.Instance.PlayerData.RaiseEquipmentsChanged();

            ShopReceivedEquipmentPopup receivedEquipmentPopup = Instantiate(receivedEquipmentPopupPrefab);
            receivedEquipmentPopup.Init(model.Equipment);

            // The received-item popup is handed to the shop dialog rather than shown on its own.
            shopDialog.AddPopup(receivedEquipmentPopup);

            //Analytics buy shop daily offer equipment
            HopeAnalytics.Instance.Shop.LogBuyDailyOfferEquipment(model.Equipment, softCurrencyCost);
        }


        void Update ()
        {
            // Advancing the timer here each frame is what fires TimeUpdated and TimerFinished.
            countdownTimer.UpdateTimer();
        }
    }
}
