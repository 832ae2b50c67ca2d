/*
 * Inspector-editable group made of an ID, the sound types it contains, and the default mixer group
 * for those types.
 */
using System;
using TaltaTix.Sound.Enum;
using UnityEngine;
using UnityEngine.Audio;

namespace TaltaTix.Sound.Config
{
	[Serializable]
	public class SoundGroup
	{
		[SerializeField] private SoundGroupID.Serializable groupID;
		[SerializeField] private SoundType[] types;
		[SerializeField] private AudioMixerGroup mixerGroup;

		public SoundGroupID GroupID => groupID;
		public SoundType[] Types => types;
		public AudioMixerGroup MixerGroup => mixerGroup;
	}
}
