// Keeps the current player's avatar of each equipment preset, made once and lent to the avatar renderers.
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Avatar
{
    /// <summary>
    /// RentAvatarByPreset and ReturnAvatar go in pairs: a rented avatar sits at the scene root and
    /// is active, and a returned one is hidden under this holder until it is rented again.
    /// </summary>
    public class AvatarHolder : MonoSingleton<AvatarHolder>
    {
        private class HeldAvatar
        {
            public AvatarController Avatar;
            public PlayerEquipment[] Equipments;
        }

        /// <summary>
        /// One avatar per preset ID, kept with the equipment array it was made from.
        /// </summary>
        private readonly Dictionary<int, HeldAvatar> avatars = new Dictionary<int, HeldAvatar>();

        public AvatarController RentAvatarByPreset(int presetID)
        {
            // The preset's equipment is read fresh on each rent and compared with the held copy.
            PlayerEquipment[] equipments = CurrentPlayer.EquipmentManager.GetEquipmentPreset(presetID).GetPlayerEquipments().ToArray();

            // The preset's equipment changed since its avatar was made: make it again.
            if (avatars.TryGetValue(presetID, out HeldAvatar held) && (held.Avatar == null || !held.Equipments.SequenceEqual(equipments)))
            {
                // SequenceEqual compares in order with default equality, so the same pieces in
                // another order also count as a change. held.Avatar == null also catches an avatar
                // destroyed elsewhere, through Unity's null check.
                UnloadAvatar(presetID);
                // Cleared so that the next block makes a new avatar.
                held = null;
            }

            if (held == null)
            {
                held = new HeldAvatar
                {
                    Avatar = Singleton<AvatarManager>.Instance.Create(CurrentPlayer.Profile.Gender, equipments, AvatarOptions.Default),
                    Equipments = equipments
                };
                avatars[presetID] = held;
            }

            // Moves it to the scene root, undoing the parenting done by ReturnAvatar.
            held.Avatar.transform.SetParent(null, false);
            held.Avatar.gameObject.SetActive(true);
            return held.Avatar;
        }

        /// <summary>
        /// Accepts any avatar and ignores null. The avatar stays in the dictionary, so the next
        /// rent of its preset reuses it.
        /// </summary>
        public void ReturnAvatar(AvatarController avatar)
        {
            if (avatar == null)
            {
                return;
            }

            avatar.gameObject.SetActive(false);
            avatar.transform.SetParent(transform, false);
        }

        /// <summary>
        /// Destroys the preset's avatar even while it is rented out. An unknown preset ID is
        /// ignored.
        /// </summary>
        public void UnloadAvatar(int presetID)
        {
            if (avatars.TryGetValue(presetID, out HeldAvatar held))
            {
                avatars.Remove(presetID);
                if (held.Avatar != null)
                {
                    Destroy(held.Avatar.gameObject);
                }
            }
        }
    }
}
