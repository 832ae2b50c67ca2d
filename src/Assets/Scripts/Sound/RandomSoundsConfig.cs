/*
 * Holds a list of sounds and returns one chosen uniformly; integer Random.Range excludes the upper
 * bound, so every index can be picked.
 */
using TaltaTix.Sound;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/Sound/RandomSounds")]
    public class RandomSoundsConfig : ScriptableObject
    {
        [SerializeField]
        private SoundReference[] sounds = null;

        public SoundReference GetRandomSound()
        {
            return sounds[Random.Range(0, sounds.Length)];
        }
    }
}
