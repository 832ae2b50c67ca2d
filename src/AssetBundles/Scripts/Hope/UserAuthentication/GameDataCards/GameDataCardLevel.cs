/*
 * Holds one row of the card level table, with separate columns per rarity for cards required, soft
 * currency required and NPC XP gain. GetDataByRarity picks the three columns for one rarity, wraps
 * them with the level in a GameDataCardLevelByRarity and caches the result per rarity. Repeated
 * calls for the same rarity return the same instance.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataCardLevel
	{
		[JsonProperty("level")]
		public int Level { get; private set; }

		[JsonProperty("common_card_required")]
		public int CommonCardRequired { get; private set; }

		[JsonProperty("uncommon_card_required")]
		public int UncommonCardRequired { get; private set; }

		[JsonProperty("rare_card_required")]
		public int RareCardRequired { get; private set; }

		[JsonProperty("legendary_card_required")]
		public int LegendaryCardRequired { get; private set; }

		[JsonProperty("common_soft_currency_required")]
		public int CommonSoftCurrencyRequired { get; private set; }

		[JsonProperty("uncommon_soft_currency_required")]
		public int UncommonSoftCurrencyRequired { get; private set; }

		[JsonProperty("rare_soft_currency_required")]
		public int RareSoftCurrencyRequired { get; private set; }

		[JsonProperty("legendary_soft_currency_required")]
		public int LegendarySoftCurrencyRequired { get; private set; }

		[JsonProperty("common_npc_xp_gain")]
		public int CommonNpcXpGain { get; private set; }

		[JsonProperty("uncommon_npc_xp_gain")]
		public int UncommonNpcXpGain { get; private set; }

		[JsonProperty("rare_npc_xp_gain")]
		public int RareNpcXpGain { get; private set; }

		[JsonProperty("legendary_npc_xp_gain")]
		public int LegendaryNpcXpGain { get; private set; }

		/// <summary>
		/// Filled lazily by GetDataByRarity, with at most one entry per rarity.
		/// </summary>
		private readonly Dictionary<Rarity, GameDataCardLevelByRarity> levelRarities = new Dictionary<Rarity, GameDataCardLevelByRarity>();
		public GameDataCardLevelByRarity GetDataByRarity(Rarity rarity)
		{
			UnityEngine.Debug.Assert(rarity != null, "GameDataCardLevel: Invalid rarity");
			if (levelRarities.ContainsKey(rarity))
			{
				return levelRarities[rarity];
			}

			// A rarity that matches none of the four branches leaves this null. That null is
			// cached and returned on every later call.
			GameDataCardLevelByRarity gameDataCardLevelByRarity = null;
			if (rarity == Rarity.Common)
			{
                // For Common, the object is built from the Common columns; for example,
                // CommonCardRequired 10 becomes CardRequired 10.
                gameDataCardLevelByRarity =  new GameDataCardLevelByRarity(rarity, Level, CommonCardRequired, CommonSoftCurrencyRequired, CommonNpcXpGain);
			}
			else if (rarity == Rarity.Uncommon)
			{
				gameDataCardLevelByRarity = new GameDataCardLevelByRarity(rarity, Level, UncommonCardRequired, UncommonSoftCurrencyRequired, UncommonNpcXpGain);
			}
			else if (rarity == Rarity.Rare)
			{
				gameDataCardLevelByRarity = new GameDataCardLevelByRarity(rarity, Level, RareCardRequired, RareSoftCurrencyRequired, RareNpcXpGain);
			}
			else if (rarity == Rarity.Legendary)
			{
				gameDataCardLevelByRarity = new GameDataCardLevelByRarity(rarity, Level, LegendaryCardRequired, LegendarySoftCurrencyRequired, LegendaryNpcXpGain);
			}

			// Reached only after ContainsKey was false, so Add never meets a duplicate key.
			levelRarities.Add(rarity, gameDataCardLevelByRarity);
			return gameDataCardLevelByRarity;
		}
	}
}
