/*
 * Checks that two game events started through the sound manager each end up on exactly one playing
 * audio source. That source's volume must be the group volume set beforehand times the clip's own
 * multiplier, and its loop flag must match the request.
 */
using System.Linq;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.Sound.Config;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;
using UnityEngine;
using Xunit;

namespace Hope.Tests
{
    // The sound manager plays a game event's clip with the volume its config gives the event's sound group.
    [Collection("Engine")]
    public class SoundTests
    {
        [Fact]
        public void AGameEventPlaysItsClipAtItsGroupVolume()
        {
            // Clearing the singletons first gives a fresh manager, so no volume from an earlier
            // test carries over.
            Singleton.ClearAllSingleton();
            var manager = Singleton<SoundManager>.Instance;
            manager.Init(Resources.Load<SoundConfig>("SoundConfig"));
            manager.SetVolume(SoundGroupID.Effect, 0.5f);
            manager.SetVolume(SoundGroupID.Background, 0.25f);

            manager.Play(SoundIDs.GeneralClick.Path, false);
            manager.Play(SoundIDs.MainTheme.Path, true);

            AssertPlaying(SoundIDs.GeneralClick, 0.5f, false);
            AssertPlaying(SoundIDs.MainTheme, 0.25f, true);
        }

        private static void AssertPlaying(SoundIDs soundID, float volume, bool loop)
        {
            var sound = Resources.Load<SoundReference>(soundID.Path);
            // Single fails if no playing source, or more than one, has this clip.
            AudioSource source = Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s.clip == sound.Clip);
            Assert.Equal(volume * sound.VolumeMultiplier, source.volume, 3);
            Assert.Equal(loop, source.loop);
        }
    }
}
