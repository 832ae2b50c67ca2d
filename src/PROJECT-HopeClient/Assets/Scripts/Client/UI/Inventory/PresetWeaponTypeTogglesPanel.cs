/*
 * Manages a fixed set of weapon-type tab toggles. Start subscribes to each toggle's ToggleSelected
 * and re-raises it as PresetToggleSelected, so listeners only need to subscribe to the panel.
 * RefreshUI reads the active preset from CurrentPlayer.PresetManager, updates each toggle's lock
 * state, turns on the active type's toggle, refreshes its new tag, and then reorders the tabs.
 * RefreshUI therefore needs an active preset to exist.
 */
using System;
using System.Linq;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class PresetWeaponTypeTogglesPanel : MonoBehaviour
    {
        [SerializeField] private TabPresetWeaponTypeToggle[] presetTypeToggles;

        public event Action<WeaponType> PresetToggleSelected;

        public void Start()
        {
            foreach (var toggle in presetTypeToggles)
            {
                toggle.ToggleSelected += OnToggleSelected;
            }
        }
        
        /// <summary>
        /// Refresh Toggles Active and Highlight State. (Unlock, lock and current active is highlighted)
        /// </summary>
        public void RefreshUI()
        {
            var preset = CurrentPlayer.PresetManager.ActivePreset;

            foreach (var toggle in presetTypeToggles)
            {
                toggle.SetToggleLocked(CurrentPlayer.PresetManager.IsWeaponTypeLocked(toggle.WeaponType));

                if (toggle.WeaponType == preset.WeaponType)
                {
                    // The guard leaves an already-on toggle alone rather than assigning the same
                    // value again.
                    if (!toggle.isOn)
                        toggle.isOn = true;
                }

                toggle.RefreshTagNew();
            }

            // Runs after the loop because the sort key ActiveType is set by the lock and visual
            // calls above.
            OrderPresetTypeToggles();
        }

        public void DisablePresetToggles(bool disable)
        {
            foreach (var toggle in presetTypeToggles)
            {
                toggle.interactable = !disable;
            }
        }

        /// <summary>
        /// Get Toggle with weapon type specified
        /// </summary>
        /// <param name="type">Weapon Type</param>
        public TabPresetWeaponTypeToggle GetWeaponTypeToggle(WeaponType type)
        {
            // Linear scan returning the first match, or null when no toggle has that type.
            for (var i = 0; i < presetTypeToggles.Length; i++)
            {
                if (presetTypeToggles[i].WeaponType == type)
                    return presetTypeToggles[i];
            }

            return null;
        }

        private void OnToggleSelected(WeaponType weaponType)
        {
            PresetToggleSelected?.Invoke(weaponType);
        }

        private void OrderPresetTypeToggles()
        {
            // Sorts by ActiveType in enum order (Selected, Unselected, Disable), then by
            // ButtonIndex. Each toggle is moved to first sibling in turn, so the final order is
            // the reverse. Example: A is Selected with index 0, B is Unselected with index 1, C is
            // Disable with index 2. The sort gives A, B, C, and the siblings end up C, B, A.
            var orderPresetTypeToggles = presetTypeToggles
                .OrderBy(o => o.ActiveType)
                .ThenBy(o => o.ButtonIndex);

            foreach (var toggle in orderPresetTypeToggles)
            {
                toggle.transform.SetAsFirstSibling();
            }
        }
    }
}
