/*
 * Shows one equipment reward inside a rank reward panel. Init spawns an EquipmentHolder into the
 * placeholder, fills it with the equipment and passes it to the base Init. The quick menu built
 * here has a single "more info" button, which opens an equipment info dialog previewing this
 * equipment against the current player's active preset and level.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.PlayerManagement;
using QuickMenu = TaltaTix.Hope.UI.Common.QuickMenu;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Rank
{
    public class PVPRankEquipmentRewardItem : BasePVPRankRewardItem
    {
        private EquipmentHolder equipmentHolder;

        private RectTransform equipmentHolderRect;

        public void Init(GameDataEquipment equipment, PVPRankRewardInfoPanel rewardPanel)
        {
            // The holder is kept in a field because the menu callback and GetItemName read its
            // equipment later, so both rely on Init having run first.
            equipmentHolder = prefabPlaceholder.Instantiate<EquipmentHolder>();
            equipmentHolder.SetDataEquipment(equipment);
            equipmentHolder.interactable = true;
            equipmentHolderRect = equipmentHolder.GetComponent<RectTransform>();

            // Hands the filled holder and the owning panel to the base-class Init overload.
            Init(equipmentHolder, rewardPanel);
        }

        protected override QuickMenu.ButtonData[] GetButtonsData()
        {
            return new QuickMenu.ButtonData[1] {
                new QuickMenu.ButtonData(
                    QuickMenu.ButtonType.Normal,
                    "pvp-rank-info/popup/button/more-info".Get(),
                    () => {
                        // A new dialog is created on every press, and it is previewed with the
                        // player's state at that moment, not at Init time.
                        var equipmentInfoDialog = DialogManager.Instance.Factory.Create<Equipment.EquipmentInfoDialog>();
                        equipmentInfoDialog.SetPreviewEquipmentInfo(equipmentHolder.GameDataEquipment, PlayerManagement.CurrentPlayer.PresetManager.ActivePresetID, PlayerManagement.CurrentPlayer.Profile.Level);
                        DialogManager.Instance.ShowDialog(equipmentInfoDialog);
                    })
            };
        }

        protected override string GetItemName()
        {
            return equipmentHolder.GameDataEquipment.EquipmentName;
        }
    }
}
