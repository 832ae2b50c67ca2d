/*
 * Shows a preset's weapon icon and a two-part label, a weapon line and a preset-number line, in
 * the inventory. Both setup methods look up the serialized entry whose weaponType matches the
 * preset's WeaponType, assign its sprite, build localized strings and pass them to SetText. The
 * card variant adds a localized card-deck suffix to the weapon name, and the equipment variant
 * uses the bare name. Text colors are applied once in Awake from inspector values.
 */
using System;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Inventory
{
    public class InventoryPresetInfoPanel : MonoBehaviour
    {
        [SerializeField] private Image weaponIcon;
        [SerializeField] private Text weaponNameText;
        [SerializeField] private Text presetText;

        [SerializeField] private Color weaponNameTextColor;
        [SerializeField] private Color presetTextColor;

        [SerializeField] private PresetInfoData[] presetInfoData;

        public void SetupCardInventoryPresetInfo(PresetInfo presetInfo)
        {
            // Precondition: every weapon type that reaches this panel needs an entry in
            // presetInfoData. Array.Find returns null when none matches, and the assert only logs,
            // so the sprite line below would then dereference null.
            var presetInfoData = Array.Find(this.presetInfoData,
                info => info.weaponType == presetInfo.WeaponType);
            
            Debug.Assert(presetInfoData != null, "Preset info not exist");

            weaponIcon.sprite = presetInfoData.weaponIcon;

            var weaponTypeText = $"{presetInfo.WeaponType.GetName()} {"inventory/preset-info-panel/preset-card-deck".Get()}";
            // For a preset with Sequence 2 this reads ": " followed by the localized preset word
            // and " 2".
            var presetSequenceText = $": {"inventory/preset-info-panel/preset".Get()} {presetInfo.Sequence}";

            SetText(weaponTypeText, presetSequenceText);
        }

        public void SetupEquipmentInventoryPresetInfo(PresetInfo presetInfo)
        {
            var presetInfoData = Array.Find(this.presetInfoData,
                info => info.weaponType == presetInfo.WeaponType);
            
            Debug.Assert(presetInfoData != null, "Preset info not exist");

            weaponIcon.sprite = presetInfoData.weaponIcon;

            var weaponTypeText = presetInfo.WeaponType.GetName();
            var presetSequenceText = $": {"inventory/preset-info-panel/preset".Get()} {presetInfo.Sequence}";

            SetText(weaponTypeText, presetSequenceText);
        }

        private void SetText(string weapon, string preset)
        {
            weaponNameText.text = weapon;
            presetText.text = preset;
        }

        /// <summary>
        /// Colors are set only here; SetText changes only the strings, so the colors chosen in the
        /// inspector stay in place.
        /// </summary>
        private void Awake()
        {
            weaponNameText.color = weaponNameTextColor;
            presetText.color = presetTextColor;
        }

        /// <summary>
        /// Inspector pair that maps one weapon type to the icon shown for it.
        /// </summary>
        [Serializable]
        private class PresetInfoData
        {
            public SerializableWeaponType weaponType = default;
            public Sprite weaponIcon = default;
        }
    }
}
