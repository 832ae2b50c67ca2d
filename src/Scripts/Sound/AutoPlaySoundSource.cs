/*
 * Plays the serialized sound from its path through the SoundSource base when Start runs, looping
 * it if isLoop is set.
 */
using TaltaTix.Sound;

using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    public class AutoPlaySoundSource : SoundSource
    {
        [SerializeField]
        private SoundIDs.Serializable sound;

        [SerializeField]
        private bool isLoop;


        public SoundIDs Sound => this.sound;
        public bool IsLoop => this.isLoop;

        void Start ()
        {
            this.Play(this.Sound.Path, this.isLoop);
        }
    }
}
