/*
 * Per-type playback settings edited in the inspector: maximum concurrent clips, what happens at
 * that limit, a pitch range and an optional mixer override.
 */
using System;
using TaltaTix.Sound.Enum;
using UnityEngine;
using UnityEngine.Audio;

namespace TaltaTix.Sound.Config
{
	[Serializable]
	public class SoundType
	{
		[SerializeField] private SoundTypeID.Serializable typeID;

		[SerializeField, Tooltip("Maximum number of clips of this type can be played at same time")]
		private int maxClip;

		[SerializeField] private MaxClipMode maxClipMode;

		[SerializeField] private float maxPitch;
		[SerializeField] private float minPitch;
		[SerializeField] private AudioMixerGroup mixerGroup;

		public SoundTypeID TypeID => typeID;
		/// <summary>
		/// Clamped so that 0 or a negative value reads as 1.
		/// </summary>
		public int MaxClips => maxClip >= 1 ? maxClip : 1;
		public MaxClipMode MaxClipMode => maxClipMode;
		public float MaxPitch => maxPitch;
		public float MinPitch => minPitch;

		public float GetRandomPitch()
		{
			// An unset range (both 0) or a fixed 1 gives normal pitch; a range of 0.9 to 1.1 picks
			// a random value between them.
			if ((maxPitch == 0 && minPitch == 0) || (maxPitch == 1 && minPitch == 1))
			{
				return 1;
			}

			return UnityEngine.Random.Range(minPitch, maxPitch);
		}

		public AudioMixerGroup MixerGroup => mixerGroup;
	}
}
