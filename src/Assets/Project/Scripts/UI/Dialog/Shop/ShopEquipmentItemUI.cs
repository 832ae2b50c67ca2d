/*
 * Shop entry for one equipment piece priced in soft currency. Init fills the text, spawns an
 * equipment holder from its placeholder and sets the active state. Clicking the buy button, or
 * buying from the info dialog opened by clicking the equipment, raises BuyButtonClicked with this
 * item.
 */
using System;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopEquipmentItemUI : BaseShopItem
    {
        public event Action<ShopEquipmentItemUI> BuyButtonClicked;

        [Space]
        [Header("ShopEquipmentItem Reference")]
        [SerializeField] PrefabPlaceholder equipmentPrefabHolder;

        EquipmentHolder equipmentHolder;

        public GameDataEquipment EquipmentData { get; private set; }
        public long Price { get; private set; }

        public CurrencyID CurrencyID { get; private set; }

        public void Init(GameDataEquipment equipmentData, bool isItemActive)
        {
            EquipmentData = equipmentData;
            this.isItemActive = isItemActive;

            SetMessage(equipmentData.LocalizationName.Get());
            SetMessageColor(equipmentData.Rarity.GetColor());
            buyButton.ButtonClicked += OnClickBuy;
            // The holder must exist before the SetItemActive call below, since the override grays
            // it out.
            equipmentHolder = equipmentPrefabHolder.Instantiate<EquipmentHolder>();
            equipmentHolder.EquipmentClicked += OnClickInfoButton;
            CurrencyID = CurrencyID.SoftCurrency;
            Price = equipmentData.PriceSoftCurrency;
            equipmentHolder.IsShowNewEquipmentIcon = false;
            equipmentHolder.SetDataEquipment(equipmentData);
            equipmentHolder.interactable = true;
            equipmentHolder.SetEquipmentVFX(true);

            SetItemActive(isItemActive);
            // Inactive items get no price on the buy button, which SetItemActive has already
            // hidden.
            if (isItemActive)
            {
                buyButton.SetPrice(Price, CurrencyID);
            }
        }

        /// <summary>
        /// Adds graying out of the equipment to the base toggling of the button and the sold-out
        /// panel. It needs equipmentHolder, so it cannot run before Init.
        /// </summary>
        public override void SetItemActive(bool isItemActive)
        {
            base.SetItemActive(isItemActive);
            equipmentHolder.SetGrayOut(!isItemActive);
        }

        void OnClickBuy()
        {
            BuyButtonClicked?.Invoke(this);
        }

        /// <summary>
        /// The dialog gets the item's data, price and active state plus the player's active preset
        /// and level. Its buy action closes the dialog with OnClickBuy as the callback, which
        /// raises the same event as the shop's own button.
        /// </summary>
        void OnClickInfoButton(PlayerEquipment playerEquipment, EquipmentSlotType equipmentType)
        {
            var equipmentDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<EquipmentInfoDialog>();
            equipmentDialog.SetShopPreviewEquipmentInfo(
                EquipmentData,
                PlayerManagement.CurrentPlayer.PresetManager.ActivePresetID,
                PlayerManagement.CurrentPlayer.Profile.Level,
                Price,
                CurrencyID,
                isItemActive,
                () => { equipmentDialog.CloseWithCallback(OnClickBuy); });
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(equipmentDialog);
        }
    }
}
