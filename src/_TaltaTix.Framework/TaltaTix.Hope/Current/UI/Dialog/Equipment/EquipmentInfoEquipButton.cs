/*
 * Button that equips its stored item in all presets through the equipment manager and plays the
 * equip sound. After a click it turns off interactable, and nothing in this class turns it back
 * on.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Equipment
{
    public class EquipmentInfoEquipButton : HopeButton
    {
        private PlayerEquipment equipment;

        public void SetEquipment(PlayerEquipment equipment)
        {
            this.equipment = equipment;
        }

        protected override void OnClicked()
        {
            CurrentPlayer.EquipmentManager.ChangeEquipmentAllPresets(equipment);
            interactable = false;
        }

        protected override void PlaySound()
        {
            SetTargetSound(SoundIDs.EquipEquipment);
            base.PlaySound();
        }
    }
}
