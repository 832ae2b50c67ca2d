/*
 * Plays sounds through Unity AudioSources, either in 2D from a pool on its own persistent
 * GameObject or in 3D from a source lent by a game SoundSource. Each playback is keyed by a
 * caller-supplied playID: playings maps the AudioSource to that ID and its group, playingsSource
 * remembers lent sources, and soundVolumeMultipliers holds the per-play factor. Volume is the
 * manager's group volume times that factor, recomputed when the manager's volume changes. Ends
 * come from Stop or from the checker's polling, and both go through OnSoundEnded(int), which
 * clears the state and returns the AudioSource to where it came from.
 */
using System.Collections;
using System.Collections.Generic;
using TaltaTix.Sound.Config;
using TaltaTix.Sound.Enum;
using UnityEngine;

namespace TaltaTix.Sound.Players
{
	public class UnitySoundPlayer : SoundPlayer
	{
		private const float maxVolume = 0f;
		private const float minVolume = -80f;

		private readonly GameObject gameObject;
		private readonly UnityAudioSourceEventChecker eventChecker;

		private readonly Queue<AudioSource> unitySourcePool;
		private readonly Dictionary<AudioSource, PlayingInfo> playings;
		private readonly Dictionary<int, SoundSource> playingsSource;
		private readonly Dictionary<int, float> soundVolumeMultipliers;
		private readonly Dictionary<int, Coroutine> fadingRoutines;

		public UnitySoundPlayer(SoundManager manager) : base(manager)
		{
			unitySourcePool = new Queue<AudioSource>();
			playings = new Dictionary<AudioSource, PlayingInfo>();
			playingsSource = new Dictionary<int, SoundSource>();
			soundVolumeMultipliers = new Dictionary<int, float>();
			fadingRoutines = new Dictionary<int, Coroutine>();

			// Survives scene loads. It hosts the pooled AudioSources and the checker, which also
			// runs the fade coroutines.
			gameObject = new GameObject(GetType().Name);
			Object.DontDestroyOnLoad(gameObject);

			eventChecker = gameObject.AddComponent<UnityAudioSourceEventChecker>();
			eventChecker.SoundEnded += OnSoundEnded;
		}

		public override void Play(SoundReference sound, bool isLoop, float volumeMultiplier, int playID)
		{
			Play(sound, isLoop, volumeMultiplier, playID, null);
		}

		public override void PlayAt(SoundReference sound, bool isLoop, float volumeMultiplier, int playID, SoundSource gameSource)
		{
			Play(sound, isLoop, volumeMultiplier, playID, gameSource);
		}

		/// <summary>
		/// Order matters here. playings must hold the source before SetVolumeMultiplier can find
		/// it, and Play runs before the checker is told, so the next poll sees the source playing.
		/// playingsSource.Add throws if the playID is already registered as a positional play.
		/// </summary>
		private void Play(SoundReference sound, bool isLoop, float volumeMultiplier, int playID, SoundSource gameSource)
		{
			var isGameSoundSource = gameSource != null;
			var unitySource = isGameSoundSource
				? gameSource.GetAvailableUnityAudioSource()
				: GetAvailableUnityAudioSource();
			var soundGroup = Manager.GetSoundGroup(sound.SoundTypeID);
			var soundType = Manager.GetSoundType(sound.SoundTypeID);

			SetupUnityAudioSource(unitySource, sound, soundGroup, soundType, isLoop, gameSource);

			playings[unitySource] = new PlayingInfo(playID, soundGroup.GroupID);
			if (isGameSoundSource)
			{
				playingsSource.Add(playID, gameSource);
			}

			SetVolumeMultiplier(playID, volumeMultiplier);
			unitySource.Play();
			eventChecker.Add(unitySource);
		}

		/// <summary>
		/// A new fade on the same playID cancels the one running, so the latest target wins.
		/// </summary>
		public override void FadeVolume(int playID, float volumeMultiplier, float time, System.Action callback)
		{
			if (fadingRoutines.ContainsKey(playID))
			{
				eventChecker.StopCoroutine(fadingRoutines[playID]);
				fadingRoutines[playID] = null;
			}

			var coroutine = eventChecker.StartCoroutine(FadingSoundRoutine(playID, volumeMultiplier, time, callback));
			fadingRoutines[playID] = coroutine;
		}

		/// <summary>
		/// A playID that is not playing only logs. An immediate stop ends the sound now; a fade-out
		/// stops and ends it once the fade reaches zero. Removing the source from the checker keeps
		/// a later poll from reporting it again.
		/// </summary>
		public override void Stop(int playID, bool isFadeOut = false, float fadingTime = 0)
		{
			var unitySource = GetPlayingUnityAudioSource(playID);
			if (unitySource == null)
			{
				Debug.LogAssertion($"Stopping sound is not playing, playID: {playID}");
				return;
			}

			if (!isFadeOut)
			{
				unitySource.Stop();
				OnSoundEnded(playID);
				eventChecker.Remove(unitySource);
			}
			else
			{
				FadeVolume(playID, 0, fadingTime, () =>
				{
					unitySource.Stop();
					OnSoundEnded(playID);
					eventChecker.Remove(unitySource);
				});
			}
		}

		private void SetVolumeMultiplier(int playID, float volumeMultiplier)
		{
			var unitySource = GetPlayingUnityAudioSource(playID);
			if (unitySource != null)
			{
				var playing = playings[unitySource];
				soundVolumeMultipliers[playID] = volumeMultiplier;

				SetSoundVolume(playing, unitySource, volumeMultiplier);
			}
			else
			{
				Debug.LogAssertion("Trying to set volume for playID which is not playing should not happen.");
			}
		}

		private void UpdateSoundVolume(AudioSource unitySource)
		{
			var playing = playings[unitySource];
			if (!soundVolumeMultipliers.TryGetValue(playing.PlayID, out var multiplier))
			{
				multiplier = 1;
			}

			SetSoundVolume(playing, unitySource, multiplier);
		}

		private void SetSoundVolume(PlayingInfo playing, AudioSource unitySource, float volumeMultiplier)
		{
			// Example: a group volume of 0.8 and a multiplier of 0.5 give 0.4.
			unitySource.volume = Manager.GetVolume(playing.GroupID) * volumeMultiplier;
		}

		/// <summary>
		/// Starts from the stored multiplier, or 1 if none is stored, and lerps by
		/// elapsed/fadingTime each frame; fading 1 to 0 over 2 s reads 0.75 at 0.5 s. A zero or
		/// negative time skips the loop. The final value is set, one more frame passes, and then
		/// the callback runs.
		/// </summary>
		private IEnumerator FadingSoundRoutine(int playID, float volumeMultiplier, float fadingTime, System.Action callback)
		{
			var elapsedTime = 0f;
			if (!soundVolumeMultipliers.TryGetValue(playID, out var initialVolumeMultiplier))
			{
				initialVolumeMultiplier = 1;
			}

			while (elapsedTime < fadingTime)
			{
				SetVolumeMultiplier(playID, Mathf.Lerp(initialVolumeMultiplier, volumeMultiplier, elapsedTime / fadingTime));
				elapsedTime += Time.deltaTime;

				yield return null;
			}

			SetVolumeMultiplier(playID, volumeMultiplier);
			yield return null;

			callback?.Invoke();
		}

		/// <summary>
		/// Reapplies volume to every playing source, using 1 where no multiplier is stored.
		/// </summary>
		protected override void OnVolumeChanged()
		{
			foreach (var kv in playings)
			{
				var unitySource = kv.Key;
				UpdateSoundVolume(unitySource);
			}
		}

		private void SetupUnityAudioSource(AudioSource unitySource, SoundReference sound, SoundGroup group, SoundType type, bool isLoop, SoundSource gameSource)
		{
			unitySource.outputAudioMixerGroup = group.MixerGroup;
			unitySource.clip = sound.Clip;
			unitySource.loop = isLoop;
			unitySource.pitch = type.GetRandomPitch();
			// 1 makes the source fully 3D at the game source's position; 0 keeps it 2D.
			unitySource.spatialBlend = gameSource != null ? 1 : 0;
			// Provisional value; Play replaces it with the multiplied volume right after.
			unitySource.volume = Manager.GetVolume(group.GroupID);

			if (gameSource != null)
			{
				unitySource.minDistance = gameSource.Distance;
			}

			// A type's own mixer group overrides the group's mixer group.
			if (type.MixerGroup != null)
			{
				unitySource.outputAudioMixerGroup = type.MixerGroup;
			}
			else
			{
				unitySource.outputAudioMixerGroup = group.MixerGroup;
			}
		}

		/// <summary>
		/// Reuses a pooled source when one is queued; otherwise adds a new AudioSource component to
		/// the player's object.
		/// </summary>
		private AudioSource GetAvailableUnityAudioSource()
		{
			AudioSource unitySource;
			if (unitySourcePool.Count > 0)
			{
				unitySource = unitySourcePool.Dequeue();
			}
			else
			{
				unitySource = gameObject.AddComponent<AudioSource>();
			}

			return unitySource;
		}

		/// <summary>
		/// Scans the current plays in order and returns null when the playID is not found.
		/// </summary>
		private AudioSource GetPlayingUnityAudioSource(int playID)
		{
			AudioSource unitySource = null;
			foreach (var kv in playings) {
				if (kv.Value.PlayID == playID) {
					unitySource = kv.Key;
					break;
				}
			}

			return unitySource;
		}

		/// <summary>
		/// Polled ends are ignored for sources no longer in playings, such as ones already stopped.
		/// </summary>
		private void OnSoundEnded(AudioSource unitySource)
		{
			if (playings.TryGetValue(unitySource, out var playing))
			{
				OnSoundEnded(playing.PlayID);
			}
		}

		/// <summary>
		/// Stops any fade and drops the multiplier before looking up the source, so both are
		/// cleared even when nothing is playing under that ID. A lent source goes back to its
		/// SoundSource if that is still non-null, any other source goes back to the pool, and then
		/// the end is raised.
		/// </summary>
		private void OnSoundEnded(int playID)
		{
			var unitySource = GetPlayingUnityAudioSource(playID);

			if (fadingRoutines.ContainsKey(playID))
			{
				eventChecker.StopCoroutine(fadingRoutines[playID]);
				fadingRoutines.Remove(playID);
			}

			soundVolumeMultipliers.Remove(playID);

			if (unitySource != null)
			{
				var isSourceFound = playingsSource.TryGetValue(playID, out var source);
				playings.Remove(unitySource);
				if (isSourceFound)
				{
					playingsSource.Remove(playID);
					if (source != null)
					{
						source.ReturnUnityAudioSource(unitySource);
					}
				}
				else
				{
					unitySourcePool.Enqueue(unitySource);
				}

				RaiseSoundEnded(playID);
			}
			else
			{
				Debug.LogAssertion($"Sound ending detected on not playing sound, playID: {playID}");
			}
		}

		/// <summary>
		/// Lets volume be recomputed for each source from its group when the manager's volumes
		/// change.
		/// </summary>
		private struct PlayingInfo
		{
			public readonly int PlayID;
			public readonly SoundGroupID GroupID;

			public PlayingInfo(int playID, SoundGroupID groupID)
			{
				PlayID = playID;
				GroupID = groupID;
			}
		}
	}
}
