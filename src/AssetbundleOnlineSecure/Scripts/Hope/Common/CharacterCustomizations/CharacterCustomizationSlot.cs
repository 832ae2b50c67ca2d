/*
 * Defines a fixed set of string-backed values naming the character customization slots; it serves
 * as the type of GameDataCharacterCustomization.PresetSlot.
 */
using Newtonsoft.Json;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
	public class CharacterCustomizationSlot : TAStringEnum<CharacterCustomizationSlot>
	{
		protected CharacterCustomizationSlot(string value) : base(value) { }

		/// <summary>
		/// The strings are the values carried in the data, so changing one stops entries with the
		/// old string from matching this member.
		/// </summary>
		public static readonly CharacterCustomizationSlot Gender = new CharacterCustomizationSlot("preset_slot_gender");
		public static readonly CharacterCustomizationSlot FacePreset = new CharacterCustomizationSlot("preset_slot_face");
		public static readonly CharacterCustomizationSlot HairColor = new CharacterCustomizationSlot("preset_slot_haircolor");
		public static readonly CharacterCustomizationSlot EyeColor = new CharacterCustomizationSlot("preset_slot_eyecolor");
		public static readonly CharacterCustomizationSlot SkinColor = new CharacterCustomizationSlot("preset_slot_skincolor");
	}
}
