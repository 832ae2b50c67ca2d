// Makes character avatars from the avatar prefab (Animator, AvatarController, AnimationController with the move
// states of each weapon set, FX, transform and sound), dressed in the given equipment.
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Avatar
{
    /// <summary>
    /// Each Create instantiates a new copy of the prefab; nothing is kept or reused here.
    /// </summary>
    public class AvatarManager : Singleton<AvatarManager>
    {
        public const string AvatarPrefabPath = "Avatar/Avatar";

        /// <summary>
        /// The pieces come from each player equipment's game data, and the player equipment is also
        /// stored on the avatar as CurrentEquipments.
        /// </summary>
        public AvatarController Create(string gender, PlayerEquipment[] equipments, AvatarOptions options)
        {
            return Create(gender, equipments, equipments.Select(equipment => equipment.GetGameData()), options);
        }

        /// <summary>
        /// Passing game data only leaves CurrentEquipments empty.
        /// </summary>
        public AvatarController Create(string gender, GameDataEquipment[] equipments, AvatarOptions options)
        {
            return Create(gender, null, equipments, options);
        }

        /// <summary>
        /// A null avatar or weapon is ignored. Otherwise SetPart destroys the old weapon piece and
        /// WeaponType follows the new weapon.
        /// </summary>
        public void UpdateWeapon(AvatarController avatar, GameDataEquipmentWeapon weapon)
        {
            if (avatar != null && weapon != null)
            {
                avatar.SetPart(weapon);
            }
        }

        private AvatarController Create(string gender, IEnumerable<PlayerEquipment> playerEquipments, IEnumerable<GameDataEquipment> equipments, AvatarOptions options)
        {
            // The prefab found at this path must carry an AvatarController for GetComponent to
            // return one.
            var avatarObject = Object.Instantiate(Resources.Load<GameObject>(AvatarPrefabPath));
            avatarObject.name = "Avatar_" + gender;
            var avatar = avatarObject.GetComponent<AvatarController>();
            // Init has to come before SetPart, because SetPart reads AvatarGender for the asset
            // path.
            avatar.Init(gender, playerEquipments);

            foreach (GameDataEquipment equipment in equipments)
            {
                // Null entries are skipped, and with CreateArmor false only the weapon slot is
                // dressed. A later piece for the same slot replaces an earlier one.
                if (equipment != null && (options.CreateArmor || equipment.SlotID == EquipmentSlotType.Weapon))
                {
                    avatar.SetPart(equipment);
                }
            }

            return avatar;
        }
    }
}
