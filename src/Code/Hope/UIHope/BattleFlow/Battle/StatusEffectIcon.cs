/*
 * A pooled icon for one status effect. Show looks up the sprite configured for an effect type; if
 * none exists it returns false and changes nothing. Hide waits two frames and then raises Hidden
 * so an owner can react. OnReturned clears the effect, the sprite and all Hidden subscribers, so a
 * reused instance starts blank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TaltaTix.Pooling;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
	public class StatusEffectIcon : PoolObject
	{
		[SerializeField] private List<EffectConfig> spriteMap;
		[SerializeField] private Image image;

		public event Action<StatusEffectIcon> Hidden;

		public StatusEffectType StatusEffect { get; private set; }

		public bool Show(StatusEffectType statusEffect)
		{
			EffectConfig effectConfig = GetEffectConfig(statusEffect);
			bool drawn = effectConfig != null;

			if (drawn)
			{
				this.StatusEffect = statusEffect;

				image.sprite = effectConfig.Sprite;

				// Stopping a pending hide routine keeps Hidden from firing after the icon has been
				// shown again.
				StopAllCoroutines();
				StartCoroutine(ShowIconRoutine());
			}

			return drawn;
		}

		[MethodImpl(MethodImplOptions.NoOptimization)]
		public void Preload(StatusEffectType statusEffect)
		{
			EffectConfig effectConfig = GetEffectConfig(statusEffect);
			bool drawn = effectConfig != null;

			if (drawn)
			{
				var sprite = effectConfig.Sprite;
			}
		}

		public void Hide()
		{
			StopAllCoroutines();
			StartCoroutine(HideIconRoutine());
		}

		public override void OnReturned()
		{
			base.OnReturned();

			StopAllCoroutines();

			StatusEffect = null;
			// Dropping every subscriber means the previous owner gets no Hidden callback once the
			// icon is reused.
			Hidden = null;
			image.sprite = null;
		}

		private EffectConfig GetEffectConfig(StatusEffectType statusEffect)
		{
			// Returns the first config for this effect, or null when none is listed.
			return spriteMap.Find((EffectConfig map) => map.StatusEffect == statusEffect);
		}

		private IEnumerator ShowIconRoutine()
		{
			yield return null;

			yield return null;
		}

		private IEnumerator HideIconRoutine()
		{
			yield return null;

			yield return null;

			Hidden?.Invoke(this);
		}

		[Serializable]
		public class EffectConfig
		{
			[SerializeField] private SerializableStatusEffectType statusEffect;
			[SerializeField] private Sprite sprite;

			public SerializableStatusEffectType StatusEffect => statusEffect;
			public Sprite Sprite => sprite;
		}
	}
}
