/*
 * Perk conditions checked when a card is used, each testing a card against a perk's condition
 * parameters. The one-argument check is sealed to throw, so callers must use the three-argument
 * overload. Subclasses add a test for the card's get-hit types, defense category, stamina cost,
 * successful defense, heal effects, or time since the last uninterrupted attack; most also require
 * the base card match from the parameters. The Trigger on each class decides whether it runs at
 * card use start or when the use ends without interruption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.MainGameplay.Perk
{
    public class PerkConditionCardUse : PerkConditionLogicBase
    {
        public override TriggerType Trigger => TriggerType.CardUseStart;
        public sealed override bool IsConditionValid(PlayerPerk perk)
        {
            // Throws on every call, so this condition cannot be checked without a card.
            throw new NotSupportedException("This condition logic don't support this validation type");
        }
        public virtual bool IsConditionValid(PlayerPerk perk, PlayerBattleCard card, bool isSuccessDefense)
        {
            return perk.Condition.Parameters.IsCardMatched(card);
        }
    }
    public class PerkConditionCardUseAttackGetHitType : PerkConditionCardUse
    {
        public PerkConditionCardUseAttackGetHitType()
        {
        }

        public override TriggerType Trigger => TriggerType.CardUseStart;

        public override bool IsConditionValid(PlayerPerk perk, PlayerBattleCard card, bool isSuccessDefense)
        {
            bool retVal = false;
            var cardMatches = perk.Condition.Parameters.IsCardMatched(card) && card.GameData.CardType == CardType.Attack;
            if (cardMatches)
            {
                // The perk's condition value is parsed as a get-hit type and looked for in the
                // card's normal get-hit list only; special get-hit types are not searched.
                var cardGetHitType = TAStringEnum<CardGetHitType>.FromString(GetConditionValue(perk));
                var getHitTypes = card.ActionsConfig.GetHitTypes;
                retVal = getHitTypes != null && getHitTypes.Contains(cardGetHitType);
            }
            return retVal;
        }
    }

    public class PerkConditionCardUseByDefenseType : PerkConditionCardUse
    {
        public PerkConditionCardUseByDefenseType()
        {
        }

        public override bool IsConditionValid(PlayerPerk perk, PlayerBattleCard card, bool isSuccessDefense)
        {
            var conditionValue = GetConditionValue(perk);
            var cardDefenseType = TAStringEnum<CardDefenseCategory>.FromString(conditionValue);
            // Passes only when the parsed defense category equals the one in the card's action
            // config.
            return perk.Condition.Parameters.IsCardMatched(card)
                && cardDefenseType == card.ActionsConfig.DefenseCategory;
        }
    }

    public class PerkConditionCardUseByStamina : PerkConditionCardUse
    {
        public PerkConditionCardUseByStamina()
        {
        }

        public override TriggerType Trigger => TriggerType.CardUseStart;

        public override bool IsConditionValid(PlayerPerk perk, PlayerBattleCard card, bool isSuccessDefense)
        {
            bool cardCheck = base.IsConditionValid(perk, card, isSuccessDefense);
            var staminaCheckValue = GetConditionValueFP(perk);
            // Both checks are evaluated before they are combined. How the condition value and the
            // card's current BattleStaminaCost are compared comes from the parameters.
            var staminaCheck = IsComparisonValid(staminaCheckValue, card.BattleStaminaCost, perk.Condition.Parameters);

            return cardCheck && staminaCheck;
        }
    }

    public class PerkConditionCardUseDefenseSuccess : PerkConditionCardUse
    {
        public PerkConditionCardUseDefenseSuccess()
        {
        }

        public override TriggerType Trigger => TriggerType.CardUseEndedNonInterrupted;

        public override bool IsConditionValid(PlayerPerk perk, PlayerBattleCard card, bool isSuccessDefense)
        {
            bool cardCheck = base.IsConditionValid(perk, card, isSuccessDefense);

            // isSuccessDefense is read only here. With the trigger set to an uninterrupted end, a
            // matching card must also have defended successfully.
            return cardCheck && isSuccessDefense;
        }
    }

    public class PerkConditionCardUseHeal : PerkConditionCardUse
    {
        private readonly CardEffectType[] healEffects = new CardEffectType[] { CardEffectType.PlayerInstantHeal, CardEffectType.PlayerHealWhileCasting };

        public PerkConditionCardUseHeal()
        {
        }

        public override TriggerType Trigger => TriggerType.CardUseStart;

        public override bool IsConditionValid(PlayerPerk perk, PlayerBattleCard card, bool isSuccessDefense)
        {
            // Only support cards qualify, and this check does not consult the perk's card match
            // parameters.
            if (card.GameData.CardType != CardType.Support)
            {
                return false;
            }

            // True if either the initial or the post-action effect list holds a heal effect; a
            // null list counts as none.
            return ContainHealEffect(card.ActionsConfig.InitialEffects) || ContainHealEffect(card.ActionsConfig.PostActionEffects) ;
        }

        private bool ContainHealEffect(IEnumerable<ConfiguredCardEffect> cardEffects)
        {
            if (cardEffects == null)
            {
                return false;
            }

            bool retVal = false;
            foreach (var effect in cardEffects)
            {
                if (healEffects.Contains(effect.CardEffectType))
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
    }

    public class PerkConditionCardUseHealSuccess : PerkConditionCardUseHeal
    {

        public PerkConditionCardUseHealSuccess() : base()
        {
        }

        /// <summary>
        /// Same heal test as its parent, but run when the card use ends without interruption
        /// instead of at the start.
        /// </summary>
        public override TriggerType Trigger => TriggerType.CardUseEndedNonInterrupted;
    }

    public class PerkConditionCardUseWithinAttackDuration : PerkConditionCardUse
    {
        public PerkConditionCardUseWithinAttackDuration()
        {
        }

        public override TriggerType Trigger => TriggerType.CardUseStart;

        public override bool IsConditionValid(PlayerPerk perk, PlayerBattleCard card, bool isSuccessDefense)
        {
            bool isCardTypeValid = base.IsConditionValid(perk, card, isSuccessDefense);
            var durationCheckValue = GetConditionValueFP(perk);
            // Time since the last uninterrupted attack: for example, Time 10 and a last attack at
            // 8.5 give 1.5, which passes a condition value of 2.
            var durationDiff = perk.Controller.Time - perk.Controller.EffectValues.LastUninterruptedAttackTime;
            // The last attack must also have been uninterrupted, and the limit is inclusive.
            var isWithinDuration = perk.Controller.EffectValues.IsLastAttackUninterrupted && durationDiff <= durationCheckValue;

            return isCardTypeValid && isWithinDuration;
        }
    }
}
