// A character model: the gender's body with its equipment pieces as children, driven by the Animator beside it.
// Holds what the animation, FX and sound code read from it: gender, weapon type, equipment and the FX targets.
using System;
using System.Collections.Generic;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Avatar
{
    public class AvatarController : MonoBehaviour
    {
        private readonly List<PlayerEquipment> currentEquipments = new List<PlayerEquipment>();
        private readonly Dictionary<EquipmentSlotType, GameObject> parts = new Dictionary<EquipmentSlotType, GameObject>();

        public string AvatarGender { get; private set; }

        public WeaponType WeaponType { get; private set; }

        // The equipment the avatar wears when it was made from a player's equipment (empty otherwise).
        public IEnumerable<PlayerEquipment> CurrentEquipments => currentEquipments;

        // Where effects attach: one child transform per FX target.
        public Dictionary<FXTarget, Transform> FXTargetLookup { get; } = new Dictionary<FXTarget, Transform>();

        public void ShowWeapons(bool show)
        {
            if (parts.TryGetValue(EquipmentSlotType.Weapon, out GameObject weapon))
            {
                weapon.SetActive(show);
            }
        }

        internal void Init(string gender, IEnumerable<PlayerEquipment> playerEquipments)
        {
            AvatarGender = gender;
            if (playerEquipments != null)
            {
                currentEquipments.AddRange(playerEquipments);
            }

            foreach (FXTarget target in Enum.GetValues(typeof(FXTarget)))
            {
                var targetObject = new GameObject(target.ToString());
                targetObject.transform.SetParent(transform, false);
                FXTargetLookup[target] = targetObject.transform;
            }
        }

        // Puts the equipment's piece on its slot, in place of the piece worn there.
        internal void SetPart(GameDataEquipment equipment)
        {
            if (parts.TryGetValue(equipment.SlotID, out GameObject worn))
            {
                Destroy(worn);
            }

            var part = new GameObject(equipment.GetFullPathAsset(AvatarGender));
            part.transform.SetParent(transform, false);
            parts[equipment.SlotID] = part;

            var weapon = equipment as GameDataEquipmentWeapon;
            if (weapon != null)
            {
                WeaponType = weapon.WeaponType;
            }
        }
    }
}
