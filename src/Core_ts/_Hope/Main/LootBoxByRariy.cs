/*
 * Holds one rarity's loot box settings, all fixed at construction: an item count, an amount range,
 * a weight, and a percent kept as text.
 */
using TaltaTix.Hope.MainGameplay;

namespace TaltaTix.Hope.UserAuthentication
{
	public class LootBoxByRarity
	{
		public readonly Rarity Rarity;
		public readonly long Count;
		public readonly long MinAmount;  
		public readonly long MaxAmount;   
		public readonly long Weight;
		public readonly string Percent;

		public LootBoxByRarity(Rarity rarity, long count, long min, long max, long weight, string percent)
		{
			Rarity = rarity;
			Count = count;
			MinAmount = min;
			MaxAmount = max;
			Weight = weight;
			Percent = percent;
		}
	}
}
