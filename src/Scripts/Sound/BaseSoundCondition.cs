/*
 * Base for sound condition assets. Subclasses pass their config array to the protected
 * GetMatchedConfig, which returns the first config whose IsMatched is true for the controller, or
 * defaultSound when none matches or the array is empty.
 */
using UnityEngine;

using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;

namespace TaltaTix.Hope.Sound
{
    public abstract class BaseSoundCondition : ScriptableObject
    {
        [SerializeField]
        protected DefaultSoundConditionConfig defaultSound;

        public abstract BaseSoundConditionConfig GetMatchedConfig (PlayerController playerController);

        protected BaseSoundConditionConfig GetMatchedConfig (PlayerController playerController, BaseSoundConditionConfig[] configs)
        {
            foreach (BaseSoundConditionConfig config in configs)
            {
                if (config.IsMatched(playerController))
                {
                    return config;
                }
            }

            return this.defaultSound;
        }
    }
}
