/*
 * Holds one row of the equipment level table, with every number read as a long. It has the player
 * level needed, sell values, rarity, armor and attack value ranges, NPC XP gain, the soft currency
 * cost per item, and power required and given. Most values also have an enhanced variant. Armor
 * and weapon rows share this one type, and a key missing from a row leaves its property at 0.
 */
using Newtonsoft.Json;
using TrueSync;

namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataEquipmentLevel
	{
		#region Properties

		[JsonProperty("level")]
		public long Level { get; private set; }

		[JsonProperty("player_level_require")]
		public long PlayerLevelRequired { get; private set; }

		[JsonProperty("sell_value")]
		public long SellValue { get; private set; }

		[JsonProperty("enhanced_sell_value")]
		public long EnhancedSellValue { get; private set; }

		/// <summary>
		/// Rarity is stored per level row, so one item can carry a different rarity at different
		/// levels.
		/// </summary>
		[JsonProperty("rarity")]
		public Rarity Rarity { get; private set; }

		// ARMORS
		[JsonProperty("armor_value_min")]
		public long ArmorValueMin { get; private set; }
		
		/// <summary>
		/// Armor rows use these min and max bounds; the enhanced pair below holds the enhanced
		/// values.
		/// </summary>
		[JsonProperty("armor_value_max")]
		public long ArmorValueMax { get; private set; }
		
		[JsonProperty("enhanced_armor_value_min")]
		public long EnhancedArmorValueMin { get; private set; }
		
		[JsonProperty("enhanced_armor_value_max")]
		public long EnhancedArmorValueMax { get; private set; }

		// WEAPONS
		[JsonProperty("attack_value_min")]
		public long AttackValueMin { get; private set; }

		/// <summary>
		/// Weapon rows use these attack bounds and their enhanced pair; on armor rows they stay 0
		/// when the keys are absent.
		/// </summary>
		[JsonProperty("attack_value_max")]
		public long AttackValueMax { get; private set; }
		
		[JsonProperty("enhanced_attack_value_min")]
		public long EnhancedAttackValueMin { get; private set; }
		
		[JsonProperty("enhanced_attack_value_max")]
		public long EnhancedAttackValueMax { get; private set; }

		[JsonProperty("npc_xp_gain")]
		public long NpcXpGain { get; private set; }

		/// <summary>
		/// Read as a cost per item, so a total cost comes from multiplying it by an item count
		/// elsewhere.
		/// </summary>
		[JsonProperty("soft_currency_required_per_item")]
		public long SoftCurrencyRequiredPerItem { get; private set; }
		
		[JsonProperty("power_required")]
		public long PowerRequired { get; private set; }

		/// <summary>
		/// PowerGiven has an enhanced counterpart below, but PowerRequired has none.
		/// </summary>
		[JsonProperty("power_given")]
		public long PowerGiven { get; private set; }

		[JsonProperty("enhanced_power_given")]
		public long EnhancedPowerGiven { get; private set; }

        #endregion
    }
}
