/*
 * A toggle cell for one piece of equipment that shows its icon and level and swaps its background
 * by selection and enhanced state. Toggle changes are forwarded through ValueChanged along with
 * the equipment and the new value.
 */
namespace TaltaTix.Hope.UI.Inventory
{
    using System;

    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.UI;
    using TaltaTix.Utilities;

    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Hope.Sound;

    public class EnhanceEquipmentItem : TAToggle
    {
        //** DECLARE VARIABLES **//
        [SerializeField]
        private Image itemIcon;

        [SerializeField]
        private GameObject bgNormal;
        [SerializeField]
        private GameObject bgSelected;
        [SerializeField]
        private GameObject bgEnhanced;

        [SerializeField]
        private Text level;

        public Action<PlayerEquipment, bool> ValueChanged;

        // === INTERNAL ===
        private PlayerEquipment playerEquipment;
        private bool isEnhanced;

        //** METHODS **//

        public void Init(PlayerEquipment playerEquipment)
        {
            this.playerEquipment = playerEquipment;

            // isOn is reset before the listener is attached, so this reset does not reach
            // OnValueChanged.
            isOn = false;

            isEnhanced = playerEquipment.IsEnhanced;
            
            // Example: level 5 shows "Lv. 5".
            level.text = string.Format("Lv. {0}", playerEquipment.Level);

            itemIcon.sprite = playerEquipment.GetItemSprite();

            UpdateBG();

            this.onValueChanged.AddListener(this.OnValueChanged);
        }

        private void OnValueChanged(bool value)
        {
            UpdateBG();

            if (ValueChanged != null)
                this.ValueChanged(this.playerEquipment, value);
        }

        private void UpdateBG()
        {
            // Exactly one background is active: the selected one when the toggle is on, otherwise
            // the enhanced or normal one depending on isEnhanced.
            bgNormal.SetActive(!isOn && !isEnhanced);
            bgEnhanced.SetActive(!isOn && isEnhanced);
            bgSelected.SetActive(isOn); 
        }
    }
}
