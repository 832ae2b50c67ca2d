/*
 * Describes one achievement tier read from JSON: its slot, level, objective and target value, its
 * currency rewards, and an icon loaded from a folder chosen by achievement type.
 */
using Newtonsoft.Json;
using TaltaTix.Utilities;
using TaltaTix.ResourceMamanagement;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataAchievement
	{
		/// <summary>
		/// With type Clan and icon "crest1", the path is "AssetBundles/UI/Achievement/Clan/crest1".
		/// </summary>
		private const string achievementIconPath = "AssetBundles/UI/Achievement/{0}/{1}";

		/// <summary>
		/// The member names double as icon folder names through ToString, so renaming one changes
		/// where its icons are loaded from.
		/// </summary>
		public enum Type
		{
			PVP,
			Clan,
			Card,
			Equipment
		}

		[JsonProperty("slot_no")]
		public int SlotNo { get; private set; }

		[JsonProperty("achievement_level")]
		public int AchievementLevel { get; private set; }

		[JsonProperty("achievement_id")]
		public string AchievementId { get; private set; }

		[JsonProperty("localization_name")]
		public string LocalizationName { get; private set; }

		[JsonProperty("localization_desc")]
		public string LocalizationDesc { get; private set; }

		[JsonProperty("achievement_objective")]
		public string AchievementObjective { get; private set; }

		[JsonProperty("achievement_type")]
		public Type AchievementType { get; private set; }

		[JsonProperty("achievement_icon")]
		public string AchievementIcon { get; private set; }

		[JsonProperty("achievement_objective_value")]
		public int AchievementObjectiveValue { get; private set; }

		[JsonProperty("hard_currency_reward")]
		public int HardCurrencyReward { get; private set; }

		[JsonProperty("soft_currency_reward")]
		public int SoftCurrencyReward { get; private set; }

		public Sprite GetSprite()
		{
			// Returns whatever LoadAsset gives for the path; there is no default fallback here.
			return ResourceManager.Instance.LoadAsset<Sprite>(string.Format(achievementIconPath, AchievementType.ToString(), AchievementIcon));
		}
    }
}
