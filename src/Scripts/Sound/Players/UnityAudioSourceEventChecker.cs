/*
 * Polls the registered AudioSources each frame and raises SoundEnded for any that are no longer
 * playing, removing each one first. A paused source also counts as ended, because isPlaying is
 * false while paused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Sound.Players
{
	public class UnityAudioSourceEventChecker : MonoBehaviour
	{
		private List<AudioSource> sources = new List<AudioSource>();

		public event Action<AudioSource> SoundEnded;

		public void Add(AudioSource source)
		{
			sources.Add(source);
		}

		public void Remove(AudioSource source)
		{
			sources.Remove(source);
		}

		private void Update()
		{
			for (var i = sources.Count - 1; i >= 0; --i)
			{
				var source = sources[i];
				if (!source.isPlaying)
				{
					sources.RemoveAt(i);
					SoundEnded?.Invoke(source);
				}
			}
		}
	}
}
