/*
 * A sound-condition asset that matches weaponSoundConfigs against either the given player
 * controller or that controller's Other, as weaponHolder selects; the inherited two-argument
 * GetMatchedConfig does the search.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/Sound/WeaponSoundCondition")]
    public class WeaponSoundCondition : BaseSoundCondition
    {
        [SerializeField]
        private WeaponHolder weaponHolder;

        [SerializeField]
        private WeaponSoundConditionConfig[] weaponSoundConfigs;

        public WeaponSoundCondition()
        {

        }

        public override BaseSoundConditionConfig GetMatchedConfig(PlayerController playerController)
        {
            // Any weaponHolder value other than Self or Other gives null; with Other,
            // playerController must be non-null because its Other is read.
            switch (this.weaponHolder)
            {
                case WeaponHolder.Self:
                    return GetMatchedConfig(playerController, this.weaponSoundConfigs);
                case WeaponHolder.Other:
                    return GetMatchedConfig(playerController.Other, this.weaponSoundConfigs);
            }

            return null;
        }
    }
}
