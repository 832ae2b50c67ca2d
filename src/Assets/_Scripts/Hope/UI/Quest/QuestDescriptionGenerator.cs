/*
 * Turns a quest's localized description template into display text. It finds placeholder tokens
 * such as {value1} or {value2,weaponType} and replaces each with a quest parameter, optionally
 * localized according to the token's type. GetDescriptionByGameData stores the quest in a field
 * that the helper methods read, so each call overwrites the quest those helpers see. For every
 * token the raw value is fetched by name, converted by type, and then substituted into the text.
 */
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Utilities;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using System.Text.RegularExpressions;
using System.Linq;

namespace TaltaTix.Hope.QuestManagement
{
    public class QuestDescriptionGenerator
    {
        /// <summary>
        /// String enum for the optional type suffix after the comma in a token. It selects how
        /// GetResultByVariableType converts the raw value.
        /// </summary>
        private class VariableType : TAStringEnum<VariableType>
        {
            protected VariableType(string value)
                : base(value)
            {
            }

            /// <summary>
            /// Applies to tokens with no recognized suffix; the raw value is inserted as it is.
            /// </summary>
            public static readonly VariableType Normal = new VariableType("normal");

            /// Lookup placeholder weaponType, and return as localize weapon name
            public static readonly VariableType WeaponType = new VariableType("weaponType");

            /// Lookup placeholder equipSlot, and return as localize type name
            public static readonly VariableType EquipSlot = new VariableType("equipSlot");

            /// Lookup placeholder cardType, and return as localize type name
            public static readonly VariableType CardType = new VariableType("cardType");

            /// <summary>
            /// Neither this type nor CardStamina has a conversion branch, so tokens of both types
            /// receive the raw value.
            /// </summary>
            public static readonly VariableType CardTypeStamina = new VariableType("cardTypeStamina");

            /// Lookup placeholder equipName, and return as localize equipment name
            public static readonly VariableType EquipmentName = new VariableType("equipName");

            /// Lookup placeholder cardName, and return as localize card name
            public static readonly VariableType CardName = new VariableType("cardName");

            public static readonly VariableType CardStamina = new VariableType("cardStamina");
        }

        /// <summary>
        /// One parsed token: the full matched text to replace, the value name (value1 to value3 are
        /// known), and its type.
        /// </summary>
        private class VariableToken
        {
            public readonly string TokenString;
            public readonly string VariableName;
            public readonly VariableType VariableType;

            public VariableToken(Match match)
            {
                this.TokenString = match.Value;
                this.VariableName = match.Groups[variableNameCaptureGroup].Value;
                
                VariableType = VariableType.FromString(match.Groups[variableTypeCaptureGroup].Value);
                // When the lookup yields null, as for an unknown suffix, the token falls back to
                // Normal.
                if (VariableType == null)
                {
                    VariableType = VariableType.Normal;
                }
            }
        }

        private GameDataQuest questData;

        private const string descriptionKey1 = "value1";
        private const string descriptionKey2 = "value2";
        private const string descriptionKey3 = "value3";
        private const string variableNameCaptureGroup = "name";
        private const string variableTypeCaptureGroup = "type";
        /// <summary>
        /// Matches "{value" plus one digit, then an optional comma followed by letters, then "}".
        /// For example, "{value2,weaponType}" gives name value2 and type weaponType. "{value12}"
        /// and "{value2, cardName}" do not match and stay in the text.
        /// </summary>
        private const string variableTokenPattern = @"\{(?<" + variableNameCaptureGroup + @">value[\d])(,(?<" + variableTypeCaptureGroup + @">[a-zA-Z]+))?\}";

        /// <summary>
        /// Maps the equipSlot objective value to a localization key, which is localized with Get()
        /// before it is inserted.
        /// </summary>
        private readonly Dictionary<string, string> equipmentSlotMap = new Dictionary<string, string>
        {
            {"helmet_equipment_slot_1", "common/equipment-slot-name/helmet"},
            {"chest_equipment_slot_2", "common/equipment-slot-name/chest"},
            {"arms_equipment_slot_3", "common/equipment-slot-name/arms"},
            {"hip_equipment_slot_4", "common/equipment-slot-name/hip"},
            {"foot_equipment_slot_5", "common/equipment-slot-name/foot"},
            {"weapon_equipment_slot_6", "common/equipment-slot-name/weapon"},
        };

        public QuestDescriptionGenerator()
        {

        }

        public string GetDescriptionByGameData(GameDataQuest questData)
        {
            this.questData = questData;

            // Placeholders are searched for in the localized text, so every translation must keep
            // them in exactly this form.
            string questTitle = questData.LocalizationDesc.Get();

            MatchCollection matchResult = Regex.Matches(questTitle, variableTokenPattern);

            // The tokens are built lazily during the loop, but from matches taken on the original
            // template, so replacement text never produces new tokens.
            IEnumerable<VariableToken> tokens = matchResult.Cast<Match>().Select(match => new VariableToken(match));

            foreach (var token in tokens)
            {
                var varType = token.VariableType;
                var orgValue = GetParamValueByTokenName(token.VariableName);
                var convertValue = GetResultByVariableType(varType, orgValue);
                // String.Replace swaps every occurrence, so a repeated token is fully handled on
                // its first pass and later passes find nothing.
                questTitle = questTitle.Replace(token.TokenString, convertValue);
            }

            return questTitle;
        }

        private string GetParamValueByTokenName(string variableName)
        {
            if (variableName == descriptionKey1)
            {
                // QuestTypeAmount is formatted with thousands separators in the current culture;
                // for example, 1500 becomes "1,500" under en-US.
                return questData.QuestTypeAmount.ToString("N0");
            }
            else if (variableName == descriptionKey2)
            {
                return questData.QuestObjectiveAmount;
            }
            else if (variableName == descriptionKey3)
            {
                return questData.QuestObjectiveValue;
            }

            // Any other name logs an assertion and yields null.
            Debug.LogAssertion(string.Format("Variable name {0} not match", variableName));

            return null;
        }

        private string GetResultByVariableType(VariableType varType, string value)
        {
            if (varType == VariableType.WeaponType)
            {
                // Scans all weapon types for one whose QuestObjective equals the value. With no
                // match it logs and falls through to return the raw value.
                foreach (WeaponType weaponType in WeaponType.Members)
                {
                    if (weaponType.QuestObjective == value)
                    {
                        return weaponType.GetSmallName();
                    }
                }
                Debug.LogAssertion(string.Format("Objective {0} not match any weapon type", value));
            }
            else if (varType == VariableType.EquipSlot)
            {
                // A value missing from the map makes the indexer throw KeyNotFoundException after
                // the assertion.
                Debug.Assert(equipmentSlotMap.ContainsKey(value), string.Format("Equipment slot {0} not match", value));

                return equipmentSlotMap[value].Get();
            }
            else if (varType == VariableType.CardType)
            {
                foreach (CardType cardType in CardType.Members)
                {
                    if (cardType.QuestObjective == value)
                    {
                        return cardType.GetSmallName();
                    }
                }
                Debug.LogAssertion(string.Format("Objective {0} not match any card type", value));
            }
            else if (varType == VariableType.CardName)
            {
                // CardName and EquipmentName look up game data by the raw id and return its
                // localized name.
                return GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataCardById(value).LocalizationName.Get();
            }
            else if (varType == VariableType.EquipmentName)
            {
                return GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataEquipmentById(value).LocalizationName.Get();
            }

            // Reached by Normal, CardTypeStamina and CardStamina tokens, and by weapon or card
            // types that matched nothing.
            return value;
        }
    }
}
