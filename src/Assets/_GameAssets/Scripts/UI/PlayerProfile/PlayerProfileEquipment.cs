/*
 * Replaces six layout placeholders on the profile screen with EquipmentHolder instances, one per
 * equipment slot, then routes each equipment entry to the holder for its slot. Init must run
 * before SetEquipment: the holder fields stay null until Init fills them, and
 * UpdateEquipmentHolder calls into them with no null check.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UI.PlayerProfile
{
    public class PlayerProfileEquipment : MonoBehaviour
    {
        [SerializeField]
        private RectTransform placeholderHelmet;
        [SerializeField]
        private RectTransform placeholderWaist;
        [SerializeField]
        private RectTransform placeholderArm;
        [SerializeField]
        private RectTransform placeholderHip;
        [SerializeField]
        private RectTransform placeholderFoot;
        [SerializeField]
        private RectTransform placeholderWeapon;
        [SerializeField]
        private EquipmentHolder equipmentHolderPrefab;

        /// <summary>
        /// Filled by Init. Each holder takes the place of its matching placeholder and is the
        /// target UpdateEquipmentHolder picks by slot.
        /// </summary>
        private EquipmentHolder helmetHolder;
        private EquipmentHolder waistArmorHolder;
        private EquipmentHolder armArmorHolder;
        private EquipmentHolder hipArmorHolder;
        private EquipmentHolder footArmorHolder;
        private EquipmentHolder weaponHolder;

        public void Init()
        {
            helmetHolder = SetupEquipmentHolder(placeholderHelmet, EquipmentSlotType.Helmet);
            waistArmorHolder = SetupEquipmentHolder(placeholderWaist, EquipmentSlotType.WaistArmor);
            armArmorHolder = SetupEquipmentHolder(placeholderArm, EquipmentSlotType.ArmArmor);
            hipArmorHolder = SetupEquipmentHolder(placeholderHip, EquipmentSlotType.HipArmor);
            footArmorHolder = SetupEquipmentHolder(placeholderFoot, EquipmentSlotType.FootArmor);
            weaponHolder = SetupEquipmentHolder(placeholderWeapon, EquipmentSlotType.Weapon);
        }

        /// <summary>
        /// Entries are applied in array order, so two entries for the same slot both reach one
        /// holder, the later one last. A null array throws on Length.
        /// </summary>
        public void SetEquipment(GameDataEquipment[] gameDataEquipment)
        {
            for (int i = 0; i < gameDataEquipment.Length; i++)
            {
                UpdateEquipmentHolder(gameDataEquipment[i]);
            }
        }

        private void UpdateEquipmentHolder(GameDataEquipment gameDataEquipment)
        {
            // A SlotID outside these six cases matches no branch and is ignored.
            switch (gameDataEquipment.SlotID)
            {
                case EquipmentSlotType.ArmArmor:
                    armArmorHolder.SetDataEquipment(gameDataEquipment);
                    break;
                case EquipmentSlotType.FootArmor:
                    footArmorHolder.SetDataEquipment(gameDataEquipment);
                    break;
                case EquipmentSlotType.Helmet:
                    helmetHolder.SetDataEquipment(gameDataEquipment);
                    break;
                case EquipmentSlotType.HipArmor:
                    hipArmorHolder.SetDataEquipment(gameDataEquipment);
                    break;
                case EquipmentSlotType.WaistArmor:
                    waistArmorHolder.SetDataEquipment(gameDataEquipment);
                    break;
                case EquipmentSlotType.Weapon:
                    weaponHolder.SetDataEquipment(gameDataEquipment);
                    break;
            }
        }

        /// <summary>
        /// Spawns a holder from the prefab and parents it to the placeholder's parent at the
        /// placeholder's anchored position. It then destroys the placeholder, so the holder takes
        /// its place in the layout.
        /// </summary>
        private EquipmentHolder SetupEquipmentHolder(RectTransform placeholder, EquipmentSlotType slotType)
        {
            var equipmentHolder = Instantiate(equipmentHolderPrefab);
            // Passing false keeps the holder's local values instead of preserving its world
            // position through the reparent. The anchored position is copied on the next line.
            equipmentHolder.GetComponent<RectTransform>().SetParent(placeholder.parent, false);
            equipmentHolder.GetComponent<RectTransform>().anchoredPosition = placeholder.anchoredPosition;
            equipmentHolder.SetSlotType(slotType);
            equipmentHolder.IsShowNewEquipmentIcon = true;
            // After this, the serialized placeholder field refers to a destroyed object, so
            // reading placeholder.parent in a second Init call would fail. Init is one-shot per
            // instance.
            Destroy(placeholder.gameObject);

            return equipmentHolder;
        }
    }
}
