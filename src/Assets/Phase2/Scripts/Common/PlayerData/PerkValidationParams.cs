/*
 * Holds optional card filters for perks and checks a battle card against them in IsCardMatched.
 */
using System;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PerkValidationParams
    {
        public CardType CardType;
        public CardDefenseCategory DefenseCategory;
        public string CardID;
        public WeaponType Weapon;
        public MainGameplay.Perk.PerkValidationLogicBase.ComparisonType ComparisonType;
        public PerkValidationParams()
        {

        }

        /// <summary>
        /// Starts from a match and applies each filter that is set, stopping once one fails, so an
        /// empty instance matches every card. DefenseCategory also demands a Defense card: Block
        /// with no CardType rejects an attack card.
        /// </summary>
        public bool IsCardMatched(MainGameplay.Model.PlayerBattleCard card)
        {
            bool isMatch = true;

            // check type
            if (isMatch && CardType is not null)
                isMatch = CardType == card.GameData.CardType;

            // check defense category
            if (isMatch && DefenseCategory is not null)
                isMatch = (card.GameData.CardType == CardType.Defense && DefenseCategory == card.ActionsConfig.DefenseCategory);
            
            // check ID
            if (isMatch && !String.IsNullOrEmpty(CardID))
                isMatch = CardID == card.GameDataID;

            return isMatch;
        }
    }
}
