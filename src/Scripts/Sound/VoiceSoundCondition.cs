/*
 * A sound-condition asset that searches soundConfigs for the local player's controller or for a
 * null controller, and returns defaultSound for any other player's controller.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/Sound/GenderSoundCondition")]
    public class VoiceSoundCondition : BaseSoundCondition
    {
        [SerializeField]
        private GenderSoundConditionConfig[] soundConfigs;

        public VoiceSoundCondition()
        {

        }

        public override BaseSoundConditionConfig GetMatchedConfig(PlayerController playerController)
        {
            // A null controller still goes through the config search; only a non-null controller
            // that is not this client's own skips it.
            if (playerController != null && !playerController.IsMyController())
            {
                return this.defaultSound;
            }
            return GetMatchedConfig(playerController, this.soundConfigs);
        }
    }
}
