/*
 * Describes one character customization preset read from JSON. It loads its sprite, answers which
 * gender it belongs to, and parses its colour code into a Unity Color, falling back to white.
 */
using Newtonsoft.Json;
using UnityEngine;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataCharacterCustomization
	{
		public const string spritePath = "AssetBundles/CharacterCustomization/CharacterCustomization/";

		/// <summary>
		/// Only exact matches count: a PresetGender other than "m" or "f", including null, makes
		/// both IsForMale and IsForFemale false.
		/// </summary>
		private const string presetGenderMale = "m";
		private const string presetGenderFemale = "f";

		[JsonProperty("preset_id")]
		public string PresetID { get; private set; }

		[JsonProperty("preset_slot")]
		public CharacterCustomizationSlot PresetSlot { get; private set; }

		[JsonProperty("preset_asset_name")]
		public string PresetAssetName { get; private set; }

		[JsonProperty("preset_sprite")]
		public string PresetSpritePath { get; private set; }

		[JsonProperty("preset_gender")]
		public string PresetGender { get; private set; }

		[JsonProperty("preset_color")]
		public string PresetColor { get; private set; }

		public Sprite GetSprite()
		{
			// PresetSpritePath is appended directly, so any subfolder must be part of the stored
			// value.
			return ResourceManager.Instance.LoadAsset<Sprite>(spritePath + PresetSpritePath);
		}

		public bool IsForMale()
		{
			return PresetGender == presetGenderMale;
		}

		public bool IsForFemale()
		{
			return PresetGender == presetGenderFemale;
		}

		public Color GetColor()
		{
			Color col;
			// The stored code has no leading '#', so "FF8800" is parsed as "#FF8800". An
			// unparsable code logs an assertion and gives white.
			if (!ColorUtility.TryParseHtmlString("#" + PresetColor, out col))
			{
				Debug.LogAssertion("color code is not valid");
				col = Color.white;
			}

			return col;
		}
	}


}
