/*
 * An immutable set of one level's card count, soft currency cost and NPC XP gain for a single
 * rarity. GameDataCardLevel.GetDataByRarity builds and caches it.
 */
namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataCardLevelByRarity
	{
        public readonly Rarity Rarity;
        public readonly int Level;
        public readonly int CardRequired;
        public readonly int SoftCurrencyRequired;
        public readonly int NpcXpGain;

        public GameDataCardLevelByRarity(Rarity rarity, int level, int cardRequired, int softCurrencyRequired, int npcXpGain)
        {
            Rarity = rarity;
            Level = level;
            CardRequired = cardRequired;
            SoftCurrencyRequired = softCurrencyRequired;
            NpcXpGain = npcXpGain;
        }
    }
}
