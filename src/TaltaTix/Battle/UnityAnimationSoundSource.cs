/*
 * Sound source that turns a string argument into a SoundIDs value and plays the sound at that
 * value's path.
 */
namespace TaltaTix.Hope.Battle
{
    using global::TaltaTix.Hope.Sound;
    using global::TaltaTix.Sound;
    using global::TaltaTix.Utilities;

    public class UnityAnimationSoundSource : SoundSource
    {
        public UnityAnimationSoundSource()
        {
        }

        private void SoundEvent(string arg)
        {
            SoundIDs sound = TAStringEnum<SoundIDs>.FromString(arg);
            Play(sound.Path, false);
        }
    }

}
