/*
 * Defines the three card kinds and a serializable wrapper for them. Each kind carries a full name
 * key, a short name key and a quest objective string. Display names come from resolving a key
 * through Get. The wrapper's implicit conversions let serialized fields and enum values be
 * assigned to each other directly.
 */
using System;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary> Gets all the available card type. </summary>
    public class CardType : TAStringEnum<CardType>
    {
        public static readonly CardType Attack = new CardType("Attack", 
           "common/card-type-name/attack", "common/card-type-name/attack-small", "card_type_Attack");
        public static readonly CardType Defense = new CardType("Defense",
            "common/card-type-name/defense", "common/card-type-name/defense-small", "card_type_Defense");
        public static readonly CardType Support = new CardType("Support",
            "common/card-type-name/support", "common/card-type-name/support-small", "card_type_Support");
        
        public readonly string NameLocalizationKey;
        public readonly string SmallNameLocalizationKey;
        /// <summary>
        /// Kept as a separate string from the enum value, so quest data can name a card type
        /// without matching the value text.
        /// </summary>
        public readonly string QuestObjective;

        private CardType(string value, string nameLocalizationKey, string smallNameLocalizationKey, string questObjective) : base(value)
        {
	        NameLocalizationKey = nameLocalizationKey;
	        SmallNameLocalizationKey = smallNameLocalizationKey;
	        QuestObjective = questObjective;
        }
        public string GetName() => NameLocalizationKey.Get();
        public string GetSmallName() => SmallNameLocalizationKey.Get();
    }

    [Serializable]
    public class SerializableCardType : SerializableStringEnum<CardType>
    {
	    public SerializableCardType(TAStringEnum stringEnum) : base(stringEnum)
	    {
	    }

	    /// <summary>
	    /// Null maps to null in both directions, so an unset serialized field yields a null
	    /// CardType instead of a call on a null reference.
	    /// </summary>
	    public static implicit operator CardType(SerializableCardType serializable)
	    {
		    return serializable != null ? serializable.ToEnum() : null;
	    }

	    public static implicit operator SerializableCardType(CardType nonSerialize)
	    {
		    return nonSerialize != null ? new SerializableCardType(nonSerialize) : null;
	    }
    }
}
