/*
 * Picks a sound config by the material of the armor in the waist slot. ArmorSoundCondition, a
 * ScriptableObject asset, checks its configs in array order and falls back to the base class's
 * default when none matches. Each ArmorSoundConfig reads the armor from the given
 * PlayerController's current equipment or, when no controller is given, from the current player's
 * active equipment preset.
 */
using System;
using UnityEngine;

using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/Sound/ArmorSoundCondition")]
    public class ArmorSoundCondition : BaseSoundCondition
    {
        [SerializeField]
        private ArmorSoundConfig[] soundConfigs;

        /// <summary>
        /// Passes this asset's own configs to the shared first-match lookup in the base class.
        /// </summary>
        public override BaseSoundConditionConfig GetMatchedConfig(PlayerController playerController)
        {
            return this.GetMatchedConfig(playerController, this.soundConfigs);
        }
    }


    [System.Serializable]
    public class ArmorSoundConfig : BaseSoundConditionConfig
    {
        [SerializeField]
        private EquipmentMaterial material;

        public override bool IsMatched(PlayerController playerController)
        {
            EquipmentSlotType slotType = EquipmentSlotType.WaistArmor;

            if (playerController != null)
            {
                // Only the first equipment found in the waist slot decides the match; if there is
                // none, the loop ends and the method returns false.
                foreach (PlayerEquipment equipment in playerController.Avatar.CurrentEquipments)
                {
                    if (equipment.GetSlotType() == slotType)
                    {
                        return equipment.GetMaterial() == this.material;
                    }
                }
            }
            else
            {
                EquipmentPreset currentPreset = CurrentPlayer.EquipmentManager.GetActivePreset();
                Debug.Assert(currentPreset != null, "Equipment preset cannot be null.");

                PlayerEquipment equipment = currentPreset.GetEquipmentBySlot(slotType);
                return equipment.GetMaterial() == this.material;
            }

            return false;
        }
    }

}
