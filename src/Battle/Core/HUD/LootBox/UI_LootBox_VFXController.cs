/*
 * Setting FXColor assigns the same start color to each particle system in the serialized list.
 */
namespace TaltaTix.Hope.UI.LootBox
{
	using System.Collections.Generic;
	using UnityEngine;

	public class LootBoxVFXController : MonoBehaviour
	{
		[SerializeField]
		private List<ParticleSystem> FXList;

		public Color FXColor
		{
			set
			{
				foreach (ParticleSystem ps in this.FXList)
				{
					if (ps == null)
					{
						return;
					}

					ps.startColor = value;
				}
			}
		}
	}
}
