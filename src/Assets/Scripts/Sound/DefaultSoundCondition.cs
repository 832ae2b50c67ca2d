/*
 * Condition config that matches whatever controller is passed; GetHitSoundCondition returns such
 * configs directly for blocked hits and shield attacks.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [System.Serializable]
    public class DefaultSoundConditionConfig : BaseSoundConditionConfig
    {
        public override bool IsMatched(PlayerController playerController)
        {
            return true;
        }
    }
}
