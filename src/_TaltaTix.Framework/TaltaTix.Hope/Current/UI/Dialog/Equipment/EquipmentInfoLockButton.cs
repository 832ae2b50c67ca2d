/*
 * Button that flips the lock flag of its stored item and shows a locked or unlocked sprite for it.
 */
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Equipment
{
    public class EquipmentInfoLockButton : HopeButton
    {
        [SerializeField]
        private Image lockImage = null;
        [SerializeField]
        private Sprite lockedSprite = null;
        [SerializeField]
        private Sprite unlockedSprite = null;

        private PlayerEquipment equipment;

        /// <summary>
        /// The sprite is updated only here and not on click. It changes after a toggle when
        /// SetEquipment is called again, as the info dialog does from RefreshDisplay.
        /// </summary>
        public void SetEquipment(PlayerEquipment equipment)
        {
            this.equipment = equipment;
            UpdateVisual();
        }

        protected override void OnClicked()
        {
            // Inverts the current flag, passing false as the second argument.
            equipment.SetIsLocked(!equipment.IsLocked, false);
        }

        protected override void PlaySound()
        {
            SetTargetSound(SoundIDs.LockEquipment);
            base.PlaySound();
        }

        private void UpdateVisual()
        {
            if (equipment.IsLocked)
            {
                lockImage.sprite = lockedSprite;
            }
            else
            {
                lockImage.sprite = unlockedSprite;
            }
        }
    }
}
