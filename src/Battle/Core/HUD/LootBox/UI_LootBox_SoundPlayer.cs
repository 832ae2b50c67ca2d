/*
 * Plays loot box sounds after a short delay: a one-shot opening sound picked by box type, and an
 * ambient sound that fades in and can be stopped. The class is not a MonoBehaviour, so its delay
 * coroutines run on GlobalCoroutineStarter. delaySoundRountine and isAmbientPlaying keep the
 * ambient sound from starting twice and let StopAmbientSound end it while still pending or already
 * playing.
 */
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;

namespace TaltaTix.Hope.UI.LootBox
{
	using System.Collections;
	using TaltaTix.Hope;
	using UnityEngine;
	using UserAuthentication;
	using Utilities;

	public class LootBoxSoundPlayer
	{
		private const float openingDelaySecond = 0.5f;
		private const float ambientDelaySecond = 0.5f;

		private const float ambientStartVolume = 0f;
		private const float ambientVolume = 1f;

		/// <summary>
		/// ID returned by SoundManager.Play for the ambient sound, used to fade it out; -1 until it
		/// first plays.
		/// </summary>
		private int ambientPlaySoundID = -1;

		private bool isAmbientPlaying = false;
		private Coroutine delaySoundRountine;

		public LootBoxSoundPlayer()
		{
		}

		/// <summary>
		/// Good, Amazing and Majestic have their own sounds; any other type falls back to the
		/// normal unpack sound.
		/// </summary>
		public void PlayOpeningSoundByType(GameDataLootbox.LootBoxType type)
		{
			SoundIDs soundID;

			// Assumed that Rare and Epic would never appear here
			if (type == GameDataLootbox.LootBoxType.Good)
			{
				soundID = SoundIDs.LootBoxUnpackGood;
			}
			else if (type == GameDataLootbox.LootBoxType.Amazing)
			{
				soundID = SoundIDs.LootBoxUnpackAmazing;
			}
			else if (type == GameDataLootbox.LootBoxType.Majestic)
			{
				soundID = SoundIDs.LootBoxUnpackMajestic;
			}
			else
			{
				soundID = SoundIDs.LootBoxUnpackNormal;
			}

			GlobalCoroutineStarter.Instance.StartCoroutine(this.PlaySoundDelay(soundID, openingDelaySecond));
		}


		public void PlayAmbientSound()
		{
			// Does nothing while a delayed start is held or the ambient sound is playing.
			if (this.delaySoundRountine == null && !isAmbientPlaying)
			{
				this.delaySoundRountine =
					GlobalCoroutineStarter.Instance.StartCoroutine(PlaySoundDelay(SoundIDs.LootBoxRecieved, ambientDelaySecond, true));
			}
		}

		public void StopAmbientSound()
		{
			// Stopping the pending coroutine first keeps the ambient sound from starting after a
			// stop.
			if (this.delaySoundRountine != null)
			{
				GlobalCoroutineStarter.Instance.StopCoroutine(this.delaySoundRountine);
				this.delaySoundRountine = null;
			}

			if (this.isAmbientPlaying)
			{
				// The SoundManager instance may already be gone, e.g. when the game restarts,
				// so check it before fading out the ambient sound.
				if (SoundManager.HasInstance)
				{
                    SoundManager.Instance.Stop(ambientPlaySoundID, true, SoundFadeVolume.LootboxAmbientConfig.FadingTime);
                }

				this.isAmbientPlaying = false;
			}
		}

		private IEnumerator PlaySoundDelay(SoundIDs soundID, float delay, bool isAmbient = false)
		{
			yield return new WaitForSeconds(delay);

			if (isAmbient)
			{
                // The ambient sound starts at volume 0 and fades up to 1 over the configured
                // fading time.
                this.ambientPlaySoundID = SoundManager.Instance.Play(soundID.Path, true,
                        ambientStartVolume);

                SoundManager.Instance.FadeVolume(ambientPlaySoundID, ambientVolume, 
                    SoundFadeVolume.LootboxAmbientConfig.FadingTime);

				this.isAmbientPlaying = true;
			}
			else
			{
				SoundManager.Instance.Play(soundID.Path, false, 1);
			}
		}
	}
}
