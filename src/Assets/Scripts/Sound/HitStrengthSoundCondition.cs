/*
 * Matches configs only on the current animation's hit strength, reusing GetHitSoundConditionConfig
 * without the block, kick, shield or armor routing that GetHitSoundCondition applies first.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenuAttribute(menuName = "TaltaTix/Hope/Sound/HitStrengthSoundCondition")]
    public class HitStrengthSoundCondition : BaseSoundCondition
    {
        [SerializeField]
        private GetHitSoundConditionConfig[] soundConfigs = null;

        public override BaseSoundConditionConfig GetMatchedConfig(PlayerController playerController)
        {
            return GetMatchedConfig(playerController, soundConfigs);
        }
    }
}
