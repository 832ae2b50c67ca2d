/*
 * Asset holding a fade duration and a volume multiplier. SoundFadeVolume loads it by name, and
 * BattleSoundManager uses the duration for faded stops and both values for the music fade.
 */
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName =("TaltaTix/Hope/Sound/FadeVolumeConfig"))]
    public class FadeVolumeConfig: ScriptableObject
    {
        [SerializeField]
        float fadingTime;
        [SerializeField]
        float fadingVolumeMultiplier;

        public float FadingTime
        {
            get
            {
                return fadingTime;
            }
        }

        public float FadingVolumeMultiplier
        {
            get
            {
                return fadingVolumeMultiplier;
            }
        }
    }
}
