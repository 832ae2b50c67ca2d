/*
 * Resolves battle sound IDs into playable SoundReference assets and drives battle music and
 * ambience through the SoundManager singleton. GetSound dispatches on the ID's type. A simple ID
 * loads one asset, and a random ID picks from a RandomSoundsConfig. A conditional ID loads a
 * BaseSoundCondition, asks it for the matching config, then picks a member by that config's
 * selection rule. Besides the per-config last-played index, the only state is the two play IDs:
 * PlayMusic, PlayAmbience and OnOvertimeStarted set them, and the fade and stop methods read them,
 * so playback must start before it is faded or stopped.
 */
using System.Collections.Generic;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    /// <summary>
    /// Use to manage the sound which is listed in the SoundIDs for the main gameplay
    /// </summary>
    public class BattleSoundManager
    {
        /// <summary>
        /// Last member index chosen for each conditional config, keyed by the config object itself;
        /// only the RandomExcludePrevious and Sequential rules write it, and it lasts as long as
        /// this manager.
        /// </summary>
        Dictionary<BaseSoundConditionConfig, int> playedSoundIndexDict;

        /// <summary>
        /// Play handle returned by SoundManager.Play for the current music; it stays 0 until
        /// PlayMusic or OnOvertimeStarted assigns it.
        /// </summary>
        int playingMusicID;
        int playingAmbienceID;

        public BattleSoundManager()
        {
            playedSoundIndexDict = new Dictionary<BaseSoundConditionConfig, int>();
        }

        /// <summary>
        /// Returns null for a type the switch does not handle; playerController matters only for
        /// conditional sounds, where it is passed on to the condition's matching.
        /// </summary>
        public SoundReference GetSound(SoundIDs soundID, PlayerController playerController = null)
        {
            SoundReference soundToPlay = null;

            switch (soundID.Type)
            {
                case SoundIDsType.SimpleSound:
                    soundToPlay = GetSimpleSound(soundID);
                    break;
                case SoundIDsType.RandomSound:
                    soundToPlay = GetRandomSound(soundID);
                    break;
                case SoundIDsType.ConditionalSound:
                    soundToPlay = GetNextConditionSound(soundID, playerController);
                    break;
            }

            return soundToPlay;
        }

        /// <summary>
        /// Stops all sounds of the music type at once rather than only the tracked ID, then plays
        /// the overtime track once without looping and tracks it, so later fade and stop calls act
        /// on it.
        /// </summary>
        public void OnOvertimeStarted()
        {
            Singleton<SoundManager>.Instance.Stop(SoundTypeID.Music, false, 0f);
            playingMusicID = Singleton<SoundManager>.Instance.Play(SoundIDs.Overtime.Path, isLoop: false, 1);
        }

        public void FadeMusicVolume()
        {
            var musicSoundGroup = Singleton<SoundManager>.Instance.GetSoundGroup(Singleton<SoundManager>.Instance.GetSoundTypeIDByPlayID(playingMusicID));

            Singleton<SoundManager>.Instance.FadeVolume(playingMusicID, SoundFadeVolume.BattleConfig.FadingVolumeMultiplier,
                SoundFadeVolume.BattleConfig.FadingTime);
        }

        public void StopPlayingMusic()
        {
            Singleton<SoundManager>.Instance.Stop(playingMusicID, isFadeOut: true, SoundFadeVolume.BattleConfig.FadingTime);
        }

        public void StopPlayingAmbience()
        {
            Singleton<SoundManager>.Instance.Stop(playingAmbienceID, isFadeOut: true, SoundFadeVolume.BattleConfig.FadingTime);
        }

        public void PlayMusic()
        {
            playingMusicID = Singleton<SoundManager>.Instance.Play(GetSound(SoundIDs.SceneMusic, null),
                isLoop: true);
        }

        public void PlayAmbience()
        {
            playingAmbienceID = Singleton<SoundManager>.Instance.Play(GetSound(SoundIDs.Ambience, null),
                isLoop: true);
        }

        /// <summary>
        /// Gathers the sound of every sound event across all the given states; the HashSet merges
        /// equal IDs so each is preloaded once.
        /// </summary>
        public HashSet<SoundIDs> GetSoundIDsFromMoveCurveStates(List<MoveCurveState> moveCurveStates)
        {
            var soundIDs = new HashSet<SoundIDs>();

            for (int i = 0; i < moveCurveStates.Count; i++)
            {
                var soundEvents = moveCurveStates[i].SoundEvents;

                for (int j = 0; j < soundEvents.Count; j++)
                {
                    soundIDs.Add(soundEvents[j].Sound);
                }
            }

            return soundIDs;
        }

        /// <summary>
        /// The four fixed battle IDs load first, then the caller's set; an ID found in both is
        /// simply requested again.
        /// </summary>
        public void PreloadSounds(HashSet<SoundIDs> soundIDs)
        {
            PreloadSound(SoundIDs.Ambience);
            PreloadSound(SoundIDs.Overtime);
            PreloadSound(SoundIDs.SceneMusic);
            PreloadSound(SoundIDs.BattleResult);

            foreach (var soundID in soundIDs)
            {
                PreloadSound(soundID);
            }
        }

        /// <summary>
        /// The asset type loaded for each ID type matches what GetSimpleSound, GetRandomSound and
        /// GetMatchedConfig later request, so preloading warms the same assets; other types load
        /// nothing.
        /// </summary>
        void PreloadSound(SoundIDs soundID)
        {
            switch (soundID.Type)
            {
                case SoundIDsType.SimpleSound:
                    Singleton<ResourceManager>.Instance.LoadAsset<SoundReference>(soundID.Path);
                    break;
                case SoundIDsType.ConditionalSound:
                    Singleton<ResourceManager>.Instance.LoadAsset<BaseSoundCondition>(soundID.Path);
                    break;
                case SoundIDsType.RandomSound:
                    Singleton<ResourceManager>.Instance.LoadAsset<RandomSoundsConfig>(soundID.Path);
                    break;
            }
        }

        SoundReference GetSimpleSound(SoundIDs sound)
        {
            return Singleton<ResourceManager>.Instance.LoadAsset<SoundReference>(sound.Path);
        }

        SoundReference GetRandomSound(SoundIDs sound)
        {
            RandomSoundsConfig random = Singleton<ResourceManager>.Instance.LoadAsset<RandomSoundsConfig>(sound.Path);
            return random.GetRandomSound();
        }

        /// <summary>
        /// A missing match or a config with no sounds logs an assertion and yields null rather than
        /// indexing an empty array; GetHitSoundCondition returns null for overtime and
        /// status-effect kills, so those land here.
        /// </summary>
        SoundReference GetNextConditionSound(SoundIDs soundID, PlayerController playerController)
        {
            BaseSoundConditionConfig matchedConfig = GetMatchedConfig(soundID, playerController);
            SoundReference sound = null;

            if (matchedConfig == null)
            {
                Debug.LogAssertion($"Sound with matched condition not found, soundID: {soundID}");
            }
            else if (matchedConfig.Sounds.Length == 0)
            {
                Debug.LogAssertion($"Empty sounds set detected, soundID: {soundID}");
            }
            else
            {
                sound = GetNextConditionSound(matchedConfig);
            }

            return sound;
        }

        /// <summary>
        /// Random does not record its pick, so later choices for the same config still see the
        /// older recorded index. Example for Sequential with 3 sounds: no entry gives -1, so picks
        /// run 0, 1, 2, 0.
        /// </summary>
        SoundReference GetNextConditionSound(BaseSoundConditionConfig config)
        {
            int newIndex = 0;

            switch (config.MemberSelectionType)
            {
                case BaseSoundConditionConfig.MemberSelectionTypes.Random:
                    {
                        newIndex = GetRandomIndex(config.Sounds.Length);
                    }
                    break;
                case BaseSoundConditionConfig.MemberSelectionTypes.RandomExcludePrevious:
                    {
                        newIndex = GetRandomIndex(config.Sounds.Length, GetPlayedSoundIndex(config));
                        playedSoundIndexDict[config] = newIndex;
                    }
                    break;
                case BaseSoundConditionConfig.MemberSelectionTypes.Sequential:
                    {
                        newIndex = (GetPlayedSoundIndex(config) + 1) % config.Sounds.Length;
                        playedSoundIndexDict[config] = newIndex;
                    }
                    break;
            }

            return config.Sounds[newIndex];
        }

        BaseSoundConditionConfig GetMatchedConfig(SoundIDs sound, PlayerController playerController)
        {
            BaseSoundCondition consition = Singleton<ResourceManager>.Instance.LoadAsset<BaseSoundCondition>(sound.Path);
            return consition.GetMatchedConfig(playerController);

        }

        /// <summary>
        /// -1 marks a config never played, which makes Sequential start at 0 and gives
        /// RandomExcludePrevious no real index to avoid.
        /// </summary>
        int GetPlayedSoundIndex(BaseSoundConditionConfig config)
        {
            int index;

            if (!playedSoundIndexDict.TryGetValue(config, out index))
            {
                index = -1;
            }

            return index;
        }

        /// <summary>
        /// Integer Random.Range excludes the upper bound, so the roll is 0..length-1; a roll on the
        /// excluded index moves to the next one, wrapping. Example: length 3, exclude 2, roll 2
        /// gives (2+1)%3 = 0. With length 1 the result is always 0.
        /// </summary>
        private int GetRandomIndex(int length, int? excludeIndex = null)
        {
            var index = Random.Range(0, length);

            if (excludeIndex.HasValue)
            {
                if (index == excludeIndex && excludeIndex.HasValue)
                {
                    index = (index + 1) % length;
                }
            }

            return index;
        }
    }
}
