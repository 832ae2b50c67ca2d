/*
 * Turns a card's raw string parameters into level-scaled fixed-point values. Every parameter is
 * stored as two entries, param_<letter>_base and param_<letter>_change_per_level, which the base
 * class combines linearly with the card level. The defense and support subclasses each map letters
 * to named properties in SetValues. Callers must run SetValues before reading any property, with a
 * dictionary holding every key that subclass asks for. Until then the properties keep their
 * default values.
 */
using UnityEngine;
using System.Collections.Generic;
using TrueSync;
using TaltaTix.Hope.MainGameplay.Extension;

namespace TaltaTix.Hope.UserAuthentication
{
    /// <summary>
    /// Defense cards use letters a through l, twelve parameters in all. Each letter's meaning is
    /// fixed only by the order of assignments in SetValues.
    /// </summary>
    public class GameDataCardDefenseParams : GameDataCardParams
    {
        public GameDataCardDefenseParams()
        {
        }

        public FP DamageReduction { get; private set; }
        public FP DefenseDuration { get; private set; }
        public FP RepeatingChance { get; private set; }
        public FP RepeatingDuration { get; private set; }
        public FP DamageReflection { get; private set; }
        public FP TimeToCompleteAction { get; private set; }
        public FP ExtraHP { get; private set; }
        public FP ExtraHPDuration { get; private set; }
        public FP Damage { get; private set; }
        public FP EnemyStunDuration { get; private set; }
        public FP StaminaRegenerationRateIncrease { get; private set; }
        public FP StaminaRegenerationRateDuration { get; private set; }

        /// <summary>
        /// Recomputes every property for the given level; calling it again with another level
        /// overwrites all of them.
        /// </summary>
        public override void SetValues(Dictionary<string, string> rawDataDict, int cardLevel)
        {
            DamageReduction = GetCalculatedValue(rawDataDict, "a", cardLevel);
            DefenseDuration = GetCalculatedValue(rawDataDict, "b", cardLevel);
            RepeatingChance = GetCalculatedValue(rawDataDict, "c", cardLevel);
            RepeatingDuration = GetCalculatedValue(rawDataDict, "d", cardLevel);
            DamageReflection = GetCalculatedValue(rawDataDict, "e", cardLevel);
            TimeToCompleteAction = GetCalculatedValue(rawDataDict, "f", cardLevel);
            ExtraHP = GetCalculatedValue(rawDataDict, "g", cardLevel);
            ExtraHPDuration = GetCalculatedValue(rawDataDict, "h", cardLevel);
            Damage = GetCalculatedValue(rawDataDict, "i", cardLevel);
            EnemyStunDuration = GetCalculatedValue(rawDataDict, "j", cardLevel);
            StaminaRegenerationRateIncrease = GetCalculatedValue(rawDataDict, "k", cardLevel);
            StaminaRegenerationRateDuration = GetCalculatedValue(rawDataDict, "l", cardLevel);
        }
    }

    public abstract class GameDataCardParams
    {
        /// <summary>
        /// The format strings turn a letter such as a into the keys param_a_base and
        /// param_a_change_per_level.
        /// </summary>
        const string baseValueFormat = "param_{0}_base";
        const string changePerLevelFormat = "param_{0}_change_per_level";

        public abstract void SetValues(Dictionary<string, string> rawDataDict, int cardLevel);

        protected GameDataCardParams()
        {

        }

        /// <summary>
        /// Level 1 yields the base unchanged. Example: base 10 and change 2 at level 3 give 10 + 2
        /// * (3 - 1) = 14. A negative change lowers the value as the level rises, and level 0 gives
        /// the base minus one change.
        /// </summary>
        public static FP GetCalculatedValue(Dictionary<string, string> rawDataDict, string alphabet, int cardLevel)
        {
            string baseValueFieldName = string.Format(baseValueFormat, alphabet);
            FP baseValue = GetFP(rawDataDict, baseValueFieldName, 0);

            string valueChangePerLevelFieldName = string.Format(changePerLevelFormat, alphabet);
            FP valueChangePerLevel = GetFP(rawDataDict, valueChangePerLevelFieldName, 0);

            return baseValue + valueChangePerLevel * (cardLevel - 1);
        }

        private static FP GetFP(Dictionary<string, string> rawDataDict, string fieldName, FP defaultValue)
        {
            // The indexer throws KeyNotFoundException when the key is absent, so every key a
            // subclass reads must exist in the dictionary even if its value is blank.
            string text = rawDataDict[fieldName];
            // A null or empty entry counts as the default, which GetCalculatedValue passes as
            // zero. A blank change per level therefore keeps the base value at every level.
            if(string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }
            // Non-empty text goes straight to the ToFP extension with no format check first.
            return text.ToFP();
        }
    }

    /// <summary>
    /// Support cards use letters a through r, eighteen parameters in all. As with defense cards,
    /// the letter order in SetValues is the only link between keys and properties.
    /// </summary>
    public class GameDataCardSupportParams : GameDataCardParams
    {
        public GameDataCardSupportParams()
        {

        }

        public FP HPRegeneration { get; private set; }
        public FP RegenerationInterval { get; private set; }
        public FP RegenerationDuration { get; private set; }
        public FP TimeToCompleteAction { get; private set; }
        public FP PlayerAttackIncrease { get; private set; }
        public FP CardEffectDuration { get; private set; }
        public FP PlayerHP { get; private set; }
        public FP PlayerDefenseDecrease { get; private set; }
        public FP StaminaRegenerationRateIncrease { get; private set; }
        public FP StaminaRegenerationRateDuration { get; private set; }
        public FP UnstoppableStartupDuration { get; private set; }
        public FP EnemyDefenceDecrease { get; private set; }
        public FP DefenseRepeatingChanceIncrease { get; private set; }
        public FP EnemyAttackIncrease { get; private set; }
        public FP EnemyAttackDecrease { get; private set; }
        public FP ExtraHP { get; private set; }
        public FP PlayerDefenceIncrease { get; private set; }
        public FP ModifyStatsLowHPAttackCount { get; private set; }

        /// <summary>
        /// Each call reads 36 dictionary keys, two per letter, so all of them must be present.
        /// </summary>
        public override void SetValues(Dictionary<string, string> rawDataDict, int cardLevel)
        {
            HPRegeneration = GetCalculatedValue(rawDataDict, "a", cardLevel);
            RegenerationInterval = GetCalculatedValue(rawDataDict, "b", cardLevel);
            RegenerationDuration = GetCalculatedValue(rawDataDict, "c", cardLevel);
            TimeToCompleteAction = GetCalculatedValue(rawDataDict, "d", cardLevel);
            PlayerAttackIncrease = GetCalculatedValue(rawDataDict, "e", cardLevel);
            CardEffectDuration = GetCalculatedValue(rawDataDict, "f", cardLevel);
            PlayerHP = GetCalculatedValue(rawDataDict, "g", cardLevel);
            PlayerDefenseDecrease = GetCalculatedValue(rawDataDict, "h", cardLevel);
            StaminaRegenerationRateIncrease = GetCalculatedValue(rawDataDict, "i", cardLevel);
            StaminaRegenerationRateDuration = GetCalculatedValue(rawDataDict, "j", cardLevel);
            UnstoppableStartupDuration = GetCalculatedValue(rawDataDict, "k", cardLevel);
            EnemyDefenceDecrease = GetCalculatedValue(rawDataDict, "l", cardLevel);
            DefenseRepeatingChanceIncrease = GetCalculatedValue(rawDataDict, "m", cardLevel);
            EnemyAttackIncrease = GetCalculatedValue(rawDataDict, "n", cardLevel);
            EnemyAttackDecrease = GetCalculatedValue(rawDataDict, "o", cardLevel);
            ExtraHP = GetCalculatedValue(rawDataDict, "p", cardLevel);
            PlayerDefenceIncrease = GetCalculatedValue(rawDataDict, "q", cardLevel);
            ModifyStatsLowHPAttackCount = GetCalculatedValue(rawDataDict, "r", cardLevel);
        }
    }
}
