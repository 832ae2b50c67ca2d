/*
 * A serializable sound config that matches when a player's weapon type equals the configured one.
 */
using System;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [Serializable]
    public class WeaponSoundConditionConfig : BaseSoundConditionConfig
    {
        [SerializeField]
        SerializableWeaponType weaponType;

        /// <summary>
        /// Casts the serialized weaponType field to the gameplay WeaponType enum so it can be
        /// compared directly.
        /// </summary>
        public WeaponType WeaponType { get => (WeaponType)weaponType; }

        public WeaponSoundConditionConfig()
        {
        }

        public override bool IsMatched(PlayerController playerController)
        {
            // With a controller, its avatar's weapon is compared; with null, the current player's
            // active preset weapon is used instead.
            if (playerController != null)
            {
                return playerController.Avatar.WeaponType == this.WeaponType;
            }
            else
            {
                return PlayerManager.Instance.CurrentPlayer.PresetManager.ActivePreset.WeaponType == this.WeaponType;
            }
        }
    }
}
