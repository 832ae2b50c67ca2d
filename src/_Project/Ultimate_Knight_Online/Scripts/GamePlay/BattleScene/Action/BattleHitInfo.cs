/*
 * Tracks the state of one attack from a card as it lands hit by hit: multipliers, damage stages,
 * block, dodge and interrupt outcomes, and the status effects applied. ApplyAttackConfiguration
 * copies the attack settings and picks the attack type. IncreaseHitIndex then advances the per-hit
 * index and refreshes the distance ratio and get-hit type from the card's per-hit arrays, clamping
 * the index to each array's last entry. Defense cards keep whatever get-hit type was set, for
 * example by ApplyCounterAttackConfiguration, because the per-hit refresh skips them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay
{
    public class BattleHitInfo
    {
        public readonly TrueSync.FP NormalDamageMultiplier;
        public readonly TrueSync.FP SpecialDamageMultiplier;

        public BattleHitInfo(
            PlayerBattleCard card,
            TrueSync.FP normalDamageMultiplier,
            TrueSync.FP specialDamageMultiplier,
            bool isSpecialAttack
        )
        {
            Card = card;
            NormalDamageMultiplier = normalDamageMultiplier;
            SpecialDamageMultiplier = specialDamageMultiplier;
            IsLastHit = false;
            BlockResult = BlockResultType.NotBlocked;
            // Starts at one, replacing the zero initializer, so a hit read before IncreaseHitIndex
            // uses a full distance ratio. It stays at one if the card has no distance ratios.
            GetHitDistanceRatio = TrueSync.FP.One;
            // Starts before the first hit; IncreaseHitIndex moves it to 0 for the first hit.
            HitIndex = -1;
            IsSpecialAttack = isSpecialAttack;
            IsInterrupted = false;
            IsDodged = false;
        }

        /// <summary>
        /// Chosen on each read, so calling SetIsSpecialAttack later switches which multiplier
        /// applies.
        /// </summary>
        public TrueSync.FP SkillDamageMultiplier
        {
            get
            {
                if (IsSpecialAttack)
                {
                    return SpecialDamageMultiplier;
                }
                else
                {
                    return NormalDamageMultiplier;
                }
            }
        }
        public TrueSync.FP AttackPower { get; private set; } = TrueSync.FP.Zero;
        public TrueSync.FP UnblockedDamage { get; private set; } = TrueSync.FP.Zero;
        public TrueSync.FP FinalDamage { get; private set; } = TrueSync.FP.Zero;
        public TrueSync.FP GetHitDistanceRatio { get; private set; } = TrueSync.FP.Zero;
        public int HitIndex { get; private set; } = -1;
        /// <summary>
        /// One hit when the card has no distance ratio list, otherwise one hit per ratio. For
        /// example, three ratios give a count of three, and an empty array gives zero.
        /// </summary>
        public int HitCount => Card.ActionsConfig.GetHitDistanceRatios == null ? 1 : Card.ActionsConfig.GetHitDistanceRatios.Length;
        public bool InterruptAttack { get; private set; }
        public bool IsSpecialAttack { get; private set; }
        public CardDefenseCategory BreakingDefense { get; private set; }
        public CardDefenseCategory IgnoringDefense { get; private set; }
        public CardAttackType AttackType { get; private set; }
        public CardGetHitType GetHitType { get; private set; }
        public HitDirection AttackDirection { get; private set; }
        public bool IsLastHit { get; private set; }
        public HitAttackType HitAttackType { get; private set; }
        public PlayerBattleCard Card { get; private set; }
        public GameDataCardAttackParams AttackParams { get; private set; }
        public BlockResultType BlockResult { get; private set; }
        public bool IsInterruptSuccess { get; private set; }
        public bool IsInterrupted { get; private set; }
        public bool IsDodged { get; private set; }
        public AnimStateParams GetHitAnimStateParams { get; private set; }
        public List<StatusEffect> AppliedEffects { get; private set; }

        public void AddAppliedEffects(IEnumerable<StatusEffect> effects)
        {
            // Null or empty input leaves AppliedEffects untouched, so it can stay null. Count()
            // walks the sequence once before it is copied or appended.
            if (effects == null || effects.Count() == 0)
            {
                return;
            }

            if (AppliedEffects == null)
            {
                AppliedEffects = new List<StatusEffect>(effects);
            }
            else
            {
                AppliedEffects.AddRange(effects);
            }
        }

        public void AddAppliedEffect(StatusEffect effect)
        {
            if (effect == null)
            {
                return;
            }

            if (AppliedEffects == null)
            {
                AppliedEffects = new List<StatusEffect>();
            }
            AppliedEffects.Add(effect);
        }

        public void ClearAppliedEffects()
        {
            // Empties the existing list but keeps the instance rather than setting it back to
            // null.
            if (AppliedEffects != null)
            {
                AppliedEffects.Clear();
            }
        }

        public void SetGetHitAnimStateParams(AnimStateParams param)
        {
            GetHitAnimStateParams = param;
        }

        public void SetBaseATK(TrueSync.FP baseATK)
        {
            AttackPower = baseATK;
        }

        public void SetUnblockedDamage(TrueSync.FP unblockedDamage)
        {
            UnblockedDamage = unblockedDamage;
        }

        public void SetFinalDamage(TrueSync.FP finalDamage)
        {
            FinalDamage = finalDamage;
        }

        /// <summary>
        /// Call once per hit before reading per-hit values. The new index drives both the distance
        /// ratio lookup and the get-hit type lookup.
        /// </summary>
        public void IncreaseHitIndex()
        {
            HitIndex++;
            UpdateGetHitDistanceRatio();
            UpdateGetHitType();
        }

        public void SetBlockResult(BlockResultType blockResult)
        {
            BlockResult = blockResult;
        }

        public void SetAttackDirection(HitDirection direction)
        {
            AttackDirection = direction;
        }

        public void SetIsInterruptSuccess(bool isSuccess)
        {
            IsInterruptSuccess = isSuccess;
        }

        public void SetIsInterrupted(bool isInterrupted)
        {
            IsInterrupted = isInterrupted;
        }

        public void OnDodged()
        {
            IsDodged = true;
        }

        public void SetIsLastHit(bool isLastHit)
        {
            IsLastHit = isLastHit;
        }

        public void SetHitAttackType(HitAttackType hitAttackType)
        {
            HitAttackType = hitAttackType;
        }

        public void SetIsSpecialAttack(bool isSpecialAttack)
        {
            IsSpecialAttack = isSpecialAttack;
            UpdateGetHitType();
        }

        public void ApplyAttackConfiguration(CardActionsConfig config, GameDataCardAttackParams attackParams, bool isSpecialAttack)
        {
            AttackParams = attackParams;
            InterruptAttack = config.InterruptAttack;
            BreakingDefense = config.BreakingDefense;
            IgnoringDefense = config.IgnoringDefense;
            IsSpecialAttack = isSpecialAttack;
            // A special attack takes the special attack type first. If that is null, or the call
            // is not special, the fallback below applies.
            if (isSpecialAttack)
            {
                AttackType = config.SpecialAttackType;
            }

            // Only fills AttackType while it is still null. On a non-special call, an AttackType
            // left by an earlier call on this instance is kept.
            if (AttackType == null)
            {
                AttackType = config.AttackType;
            }
            // Refreshed here because IsSpecialAttack may have changed, which changes which get-hit
            // list is read.
            UpdateGetHitType();

            Debug.Assert(
                AttackType != null && GetHitType != null,
                "Missing AttackType or GetHitType"
            );
        }

        public void ApplyCounterAttackConfiguration(CardActionsConfig config)
        {
            Debug.Assert(config.CounterGetHitType != null, "This card missing counter attack get hit info, Card: " + config.GameDataID);
            // Replaces GetHitType directly. For attack cards, a later IncreaseHitIndex or
            // SetIsSpecialAttack call recomputes it from the card's lists, while defense cards
            // keep this value.
            GetHitType = config.CounterGetHitType;
        }

        private void UpdateGetHitDistanceRatio()
        {
            var ratios = Card.ActionsConfig.GetHitDistanceRatios;
            if (ratios != null && ratios.Length > 0)
            {
                // Hits beyond the end of the list reuse the last ratio; for example, with three
                // ratios, HitIndex 5 reads index 2. A null or empty list leaves the previous ratio
                // in place.
                var index = Mathf.Clamp(HitIndex, 0, ratios.Length - 1);
                GetHitDistanceRatio = ratios[index];
            }
        }

        private void UpdateGetHitType()
        {
            if (Card.GameData.CardType == CardType.Defense)
            {
                return;
            }

            GetHitType = GetGetHitType(IsSpecialAttack);
            // A special attack with no special get-hit list falls back to the normal list at the
            // same hit index.
            if (GetHitType == null && IsSpecialAttack)
            {
                GetHitType = GetGetHitType(false);
            }
        }

        private CardGetHitType GetGetHitType(bool isSpecialAttack)
        {
            CardGetHitType retVal = null;
            var types = Card.ActionsConfig.GetHitTypes;
            if (isSpecialAttack)
            {
                types = Card.ActionsConfig.SpecialGetHitTypes;
            }
            // A null or empty list yields null. Otherwise the index is clamped, so a call made
            // before the first IncreaseHitIndex, with HitIndex -1, reads entry 0.
            if (types != null && types.Length > 0)
            {
                var index = Mathf.Clamp(HitIndex, 0, types.Length - 1);
                retVal = types[index];
            }
            return retVal;
        }

        public enum BlockResultType
        {
            NotBlocked,
            Blocked,
            BlockIgnored,
        }
    }
}
