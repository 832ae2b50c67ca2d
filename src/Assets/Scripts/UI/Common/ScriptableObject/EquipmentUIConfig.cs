/*
 * Scriptable asset, created from the HOPE editor menu, that maps each equipment rarity to its
 * normal and large frame sprites and holds shared level frame sprites.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Common
{
	[CreateAssetMenu(fileName = "EquipmentUIConfig", menuName = "HOPE/EquipmentUIConfig")]
	public class EquipmentUIConfig : ScriptableObject
	{
		[System.Serializable]
		public struct UIConfig
		{
			public SerializableRarity EquipmentRarity;
			public Sprite FrameSprite;
			public Sprite BigFrameSprite;
		}

		public Sprite LevelFrameSprite;
		public Sprite BigLevelFrameSprite;

		[SerializeField] UIConfig[] equipmentUIConfigs;

		/// <summary>
		/// This scans the array on every call and the first matching entry wins. If no entry
		/// matches, the assert fails and a default struct with null sprites is returned.
		/// </summary>
		public UIConfig GetEquipmentUIConfigByRarity(Rarity rarity)
		{
			foreach (var config in equipmentUIConfigs)
			{
				if (config.EquipmentRarity == rarity)
				{
					return config;
				}
			}
			Debug.Assert(false, "Cannot find Config for this rarity: " + rarity.GetName());
			return default(UIConfig);
		}
	}
}
