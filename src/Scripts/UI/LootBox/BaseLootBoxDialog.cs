/*
 * Shared base for loot box dialogs. It blocks opening when the inventory is full and offers a paid
 * slot upgrade instead. It also turns a successful open response into an opening animation
 * followed by a reward dialog. Subclasses call CheckInventorySlot before requesting an open, pass
 * the server result to OpenLootBoxResponse, and build their lists with CreateLootBoxItem and
 * GetLootBoxName.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Backend;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.UI.LootBox
{
    public abstract class BaseLootBoxDialog : BaseDialog
    {
        [SerializeField, NotNull]
        private LootBoxItem lootBoxItemPrefab;

        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }

        /// <summary>
        /// Returns true only when at least one slot is free. When the inventory is full it returns
        /// false whatever the player then chooses, so the caller stops and the player must try
        /// again after upgrading.
        /// </summary>
        protected bool CheckInventorySlot()
        {
            if (CurrentPlayer.EquipmentManager.GetInventoryFreeSpace() <= 0)
            {
                int currentLevel = CurrentPlayer.Profile.InventoryLevel;
                GameDataInventorySlot currentDetail = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.InventorySlots[currentLevel];
                // The slot table is indexed by inventory level, so its last index is the top
                // level. With four entries the max level is 3 and the max-upgrade message is shown
                // instead of an offer.
                int maxLevel = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.InventorySlots.Length - 1;
                if (currentLevel == maxLevel)
                {
                    HopeDialogHelper.ShowMessage("inventory/max-upgrade-slot/title".Get(), "inventory/max-upgrade-slot/message".Get(), null);
                    return false;
                }
                GameDataInventorySlot gameDataInventorySlot = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.InventorySlots[currentLevel];
                // The price and the added slot count come from the entry for the current level, so
                // upgrading from level 2 uses entry 2.
                long buyPrice = gameDataInventorySlot.HardCurrencyUpgradePrice;
                string title = "inventory/upgrade-slot/title".Get();
                string message = string.Format("inventory/upgrade-slot/message".Get(), gameDataInventorySlot.AddedSlot);
                var confirmationDialog = HopeDialogHelper.ShowConfirmation(title, message, (result) =>
                {
                    if (result)
                    {
                        // Funds are checked only after the player confirms. If they are short, the
                        // not-enough-currency dialog is shown with the same price and no upgrade
                        // request is sent.
                        if (!CurrentPlayer.Player.IsEnoughCurrency(buyPrice, CurrencyID.HardCurrency))
                        {
                            HopeDialogHelper.ShowCurrencyNotEnough(AnalyticsEnum.PurchaseType.UpgradeInventory, null, buyPrice, CurrencyID.HardCurrency);
                        }
                        else
                        {
                            CurrentPlayer.EquipmentManager.UpgradeInventorySlotRequest((response) =>
                            {
                                // A failed upgrade shows nothing. On success a message is shown
                                // and the hard-currency spend sound plays.
                                if (!response.IsSuccess) return;
                                string titleRequest = "inventory/upgrade-slot-success/title".Get();
                                string messageRequest = "inventory/upgrade-slot-success/message".Get();
                                HopeDialogHelper.ShowMessage(titleRequest, messageRequest);
                                Singleton<SoundManager>.Instance.Play(SoundIDs.SpendHardCurrency.Path, false, 1f);
                            });
                        }
                    }
                });
                // The price is attached after the dialog is created, so the confirmation shows the
                // cost.
                confirmationDialog.SetShowCurrency(buyPrice, CurrencyID.HardCurrency);
                return false;
            }

            return true;
        }

        protected virtual void ShowOpeningLootBoxAnimation(PlayerLootBox playerLootBox, int openedIndex,
            OpenLootBoxModel openLootBoxModel)
        {
            var openingDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<LootBoxOpeningDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(openingDialog);
            // The reward dialog is created only in the animation's completion callback, so it
            // appears after the opening dialog's animation.
            openingDialog.PlayAnimation(playerLootBox, () =>
            {
                var rewardDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<LootBoxRewardDialog>();
                rewardDialog.Init(openedIndex, openLootBoxModel);
                MonoSingleton<DialogManager>.Instance.ShowDialog(rewardDialog);
            });
        }

        protected virtual void OpenLootBoxResponse(bool isSuccess, PlayerLootBox playerLootBox, int openedIndex,
            OpenLootBoxModel openLootBoxModel)
        {
            // The overlay is dismissed before the success check, so it does not stay up after a
            // failed open.
            LoadingOverlay.LoadingFinish();

            if (!isSuccess) return;

            ShowOpeningLootBoxAnimation(playerLootBox, openedIndex, openLootBoxModel);
            Close();
        }

        protected LootBoxItem CreateLootBoxItem(PlayerLootBox playerLootBox, bool init = true)
        {
            var lootBoxItem = Instantiate(lootBoxItemPrefab);
            // Instances are named "[gameDataID] databaseID" to tell them apart in the hierarchy.
            // Pass init false to fill the item later.
            lootBoxItem.name = $"[{playerLootBox.LootBoxGameDataID}] {playerLootBox.LootBoxDatabaseID}";
            if (init) lootBoxItem.Init(playerLootBox);
            return lootBoxItem;
        }

        protected string GetLootBoxName(PlayerLootBox playerLootBox)
        {
            // Looks up the loot box definition by its game data ID and returns its localized name.
            return Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataLootBoxByID(playerLootBox.LootBoxGameDataID).LocalizationName.Get();
        }
    }
}
