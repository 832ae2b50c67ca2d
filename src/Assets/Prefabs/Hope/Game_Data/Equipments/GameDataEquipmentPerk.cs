/*
 * Describes one equipment perk row read from JSON game data. It also picks the better of two perks
 * in the same group and fills the localized description with the perk's value range. GetBetterPerk
 * reads each perk's actual value from the equipment that carries it, so the same perk definition
 * can compare differently on different items. GetPerkDescriptionInRange uses only the definition's
 * MinValue and MaxValue and never looks at equipment.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataEquipmentPerk
    {
        [JsonProperty("id")]
        public readonly string ID;
        [JsonProperty("name")]
        public readonly string Name;
        [JsonProperty("localization_name")]
        public readonly string LocalizationName;
        [JsonProperty("localization_desc")]
        public readonly string LocalizationDesc;
        [JsonProperty("perk_group")]
        public readonly string PerkGroup;
        [JsonProperty("perk_group_priority")] 
        public readonly int PerkGroupPriority;
        [JsonProperty("perk_rank")]
        public readonly Rarity PerkRank;
        [JsonProperty("perk_condition")]
        public readonly PerkConditionType PerkCondition;
        [JsonProperty("perk_condition_value")]
        public readonly string PerkConditionValue;
        [JsonProperty("perk_expiration")]
        public readonly PerkExpirationType PerkExpiration;
        [JsonProperty("perk_expiration_value")]
        public readonly string PerkExpirationValue;
        [JsonProperty("min_value")]
        public readonly double MinValue;
        [JsonProperty("max_value")]
        public readonly double MaxValue;
        [JsonProperty("perk_type")]
        public readonly PerkValueType PerkValueType;
        [JsonProperty("perk_effect")]
        public readonly PerkEffectType PerkEffect;
        [JsonProperty("minor_effect_1")]
        public readonly string MinorEffect1;
        [JsonProperty("minor_effect_2")]
        public readonly string MinorEffect2;

        /// <summary>
        /// Newtonsoft creates the object through this parameterless constructor and then writes the
        /// readonly fields named by the JsonProperty attributes.
        /// </summary>
        public GameDataEquipmentPerk()
        {
            
        }

        /// <summary>
        /// A lower PerkGroupPriority number wins. Only when priorities are equal does the larger
        /// equipment value decide, and a tie keeps the first pair. Example: priorities 2 and 1
        /// return the second pair whatever the values, while priorities 1 and 1 with values 5 and 5
        /// return the first pair.
        /// </summary>
        public static KeyValuePair<PlayerEquipment, GameDataEquipmentPerk> GetBetterPerk(PlayerEquipment equip1, GameDataEquipmentPerk perk1, PlayerEquipment equip2, GameDataEquipmentPerk perk2)
        {
            Debug.Assert(perk1.PerkGroup == perk2.PerkGroup, "comparing perk with different group is not valid");

            KeyValuePair<PlayerEquipment, GameDataEquipmentPerk> result;
            
            FP perkValue1 = equip1.GetPerkValue(perk1.ID), perkValue2 = equip2.GetPerkValue(perk2.ID);
            bool thisHigherPriority = perk2.PerkGroupPriority < perk1.PerkGroupPriority;
            bool sameGroupPriority = perk2.PerkGroupPriority == perk1.PerkGroupPriority;
            bool equipPerkIsBetter = perkValue2 > perkValue1;

            if (thisHigherPriority || (sameGroupPriority && equipPerkIsBetter))
            {
                result = new KeyValuePair<PlayerEquipment, GameDataEquipmentPerk>(equip2, perk2);
            }
            else
            {
                result = new KeyValuePair<PlayerEquipment, GameDataEquipmentPerk>(equip1, perk1);
            }

            return result;
        }

        public String GetPerkDescriptionInRange()
        {
            double minValue = this.MinValue, maxValue = this.MaxValue;
            // Percent values are multiplied by 100 for display, so 0.25 and 0.5 give the text
            // 25-50; other value types print as stored.
            if (this.PerkValueType == PerkValueType.Percent)
            {
                minValue *= 100;
                maxValue *= 100;
            }
            string perkValue = string.Format("{0}-{1}", minValue, maxValue);
            
            // Only the literal {0} marker in the text returned by Get() is replaced. The range is
            // not passed through string.Format, so any other braces in the description stay
            // untouched.
            return this.LocalizationDesc.Get().Replace("{0}", perkValue);
        }
    }
}
