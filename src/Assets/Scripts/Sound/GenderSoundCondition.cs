/*
 * Chooses sound configs by player gender. Each config holds a male flag and matches when that flag
 * equals whether the relevant player's gender string equals the male gender code.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.PlayerManagement;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/Sound/GenderSoundCondition")]
    public class GenderSoundCondition : BaseSoundCondition
    {
        [SerializeField]
        private GenderSoundConditionConfig[] soundConfigs = null;

        public override BaseSoundConditionConfig GetMatchedConfig(PlayerController playerController)
        {
            return GetMatchedConfig(playerController, soundConfigs);
        }
    }

    [System.Serializable]
    public class GenderSoundConditionConfig : BaseSoundConditionConfig
    {
        [SerializeField]
        private bool isMale = false;

        public bool IsMale
        {
            get
            {
                return isMale;
            }
        }

        public override bool IsMatched(PlayerController playerController)
        {
            // With a controller the avatar's gender is read; with null, as for scene music and
            // ambience, the current player's profile gender is used instead. Any value other than
            // the male code counts as not male.
            bool isMale = false;

            if (playerController != null)
            {
                isMale = playerController.Avatar.AvatarGender == "ch_gender_m";
            }
            else
            {
                isMale = CurrentPlayer.Profile.Gender == "ch_gender_m";
            }
            return this.isMale == isMale;
        }
    }
}
