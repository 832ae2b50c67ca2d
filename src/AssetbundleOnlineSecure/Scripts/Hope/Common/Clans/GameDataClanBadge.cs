/*
 * Describes one clan badge part read from JSON: either a crest image or a colour, chosen by
 * BadgePart. It loads the sprite and parses the colour code.
 */
using Newtonsoft.Json;
using UnityEngine;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataClanBadge
	{
		public enum Type
		{
			Crest,
			Color
		}

		private const string iconsPath = "AssetBundles/UI/ClanBadges/";

		[JsonProperty("badge_id")]
		public string BadgeId { get; private set; }

		[JsonProperty("badge_part")]
		public string BadgePart { get; private set; }

		[JsonProperty("badge_asset")]
		public string BadgeAsset { get; private set; }

		[JsonProperty("badge_color")]
		public string BadgeColorCode { get; private set; }

		public Type GetClanBadgeType()
		{
			// Only the exact string "badge_crest" means Crest; any other BadgePart, including
			// null, is treated as Color.
			return BadgePart == "badge_crest" ? Type.Crest : Type.Color;
		}

		public Sprite GetSprite()
		{
			return ResourceManager.Instance.LoadAsset<Sprite>(iconsPath + BadgeAsset);
		}

		public Color GetColor()
		{
			Color col;
			// A '#' is prefixed to the stored code. An unparsable code quietly gives white, with
			// no log.
			if (!ColorUtility.TryParseHtmlString("#" + BadgeColorCode, out col))
			{
				col = Color.white;
			}

			return col;
		}
	}
}
