/*
 * Button that opens EnhanceEquipmentDialog for the item stored by SetEquipment. SetEquipment must
 * run before a click, since OnClicked passes that item to the new dialog's Init.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Equipment
{
    public class EquipmentInfoEnhanceButton : HopeButton
    {
        private PlayerEquipment equipment;

        public void SetEquipment(PlayerEquipment equipment)
        {
            this.equipment = equipment;
        }

        protected override void OnClicked()
        {
            var dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<EnhanceEquipmentDialog>();
            dialog.Init(equipment);
            MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
        }
    }
}
