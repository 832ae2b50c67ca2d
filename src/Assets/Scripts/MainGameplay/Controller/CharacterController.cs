/*
 * Runs one fighter's side of a battle round and picks which layered animation plays.
 * PrepareAttackHitInfo builds a BattleHitInfo from the current attack card, or from a defense card
 * set up to counter. Attack passes that info to the opponent's GetHit, which settles block, break
 * and interrupt, computes the damage and queues a transaction. ProcessPendingTransactions then
 * applies all queued HP and stamina changes as one batch: it clamps them, raises events, records
 * killing data and drives the battle state. The two controllers read and write each other's
 * AttackHitInfo and card ids through Other. LayeredAnimationController keeps one request per layer
 * and plays the first one set in ascending layer order, falling back to Idle.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Perk;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using AnimationEvent = TaltaTix.Hope.Battle.AnimationEvent;
using AnimationState = TaltaTix.Hope.Battle.AnimationState;

namespace TaltaTix.Hope.MainGameplay
{
    /// <summary>
    /// Each fighter has one instance. During a hit both instances change each other's state: the
    /// attacker calls GetHit on the victim, and the victim writes LastHitAttackCardId on the
    /// attacker.
    /// </summary>
    public class PlayerBattleController
    {
        /// <summary>
        /// Raised once for every transaction in a batch that changes HP, before HP is clamped at
        /// zero. Reset does not clear its subscribers.
        /// </summary>
        public event Action<BattleActionTransaction> TransactionModifyHP;
        /// <summary>
        /// Raised at most once per batch, with the last healing or the last damage transaction,
        /// depending on which way HP moved overall. Reset drops all subscribers, so they must
        /// subscribe again each round.
        /// </summary>
        public event Action<BattleActionTransaction> HPChanged;
        /// <summary>
        /// Receives the new stamina value, from SetStamina or at the end of a batch.
        /// </summary>
        public event Action<FP> StaminaChanged;

        //calculator
        public readonly PlayerBattleStatsCalculator StatsCalculator;

        private PlayerController playerController;
        /// <summary>
        /// A snapshot that only UpdateStats replaces. Changes from perks or status effects reach
        /// MaxHP, ATK and DEF only after UpdateStats runs again.
        /// </summary>
        private PlayerManagement.PlayerStats stats;

        //battle info
        public FP MaxHP => stats.MaxHP;
        /// <summary>
        /// Changes only in Reset and ProcessPendingTransactions, so queued damage is not visible
        /// until the batch is processed.
        /// </summary>
        public FP CurrentHP { get; private set; }

        public FP MaxStamina { get; private set; }
        public FP CurrentStamina { get; private set; }

        public bool IsKnockedDown => PlayerBattleState.GetHitState.IsKnockedDown;
        public bool IsMidAir { get; private set; }
        /// <summary>
        /// Set on the first damaging transaction. Reset does not clear it.
        /// </summary>
        public bool WasHit { get; private set; }
        /// <summary>
        /// Requires a recorded hit as well as HP at or below zero, so HP that is zero before any
        /// hit does not count as death.
        /// </summary>
        public bool IsDead => WasHit && CurrentHP <= FP.Zero;

        //last killing attack card battle data id
        public string LastKillingAttackCardId { get; private set; }

        //last hit attack card battle data id
        public string LastHitAttackCardId { get; private set; }

        /// <summary>
        /// Written only the first time death is seen in a batch; Reset puts it back to None.
        /// </summary>
        public BattleTransactionSource KillingSource { get; private set; }

        /// <summary>
        /// The opponent's controller. Hit resolution, perk values and ATK are read through it.
        /// </summary>
        public PlayerBattleController Other => playerController.Other.BattleController;
        public PlayerBattleStateController PlayerBattleState => playerController.PlayerBattleState;

        //on pending transactions
        private List<BattleActionTransaction> pendingTransactions;

        //attack hit info
        public BattleHitInfo AttackHitInfo { get; private set; }

        /// <summary>
        /// StatsCalculator must exist before UpdateStats runs. HP and stamina are not set here, so
        /// Reset has to run before the first round.
        /// </summary>
        public PlayerBattleController(PlayerController playerController)
        {
            this.playerController = playerController;
            StatsCalculator = new PlayerBattleStatsCalculator(
                playerController.PlayerBattleData.Stats,
                playerController.StatusEffectController,
                playerController.PerkController);

            pendingTransactions = new List<BattleActionTransaction>();
            playerController.AnimationController.AnimationEventTriggered += OnAnimationEvent;
            UpdateStats();
        }

        //start a new round
        public void Reset()
        {
            HPChanged = null;
            StaminaChanged = null;

            var gameConfig = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig;
            CurrentHP = MaxHP;

            MaxStamina = gameConfig.StaminaMaxFP;
            CurrentStamina = gameConfig.StaminaStartFP;

            IsMidAir = false;
            LastHitAttackCardId = null;
            LastKillingAttackCardId = null;
            KillingSource = BattleTransactionSource.None;
        }

        //update current stats, ex) MaxHP
        public void UpdateStats()
        {
            stats = StatsCalculator.GetCurrentStats();
        }

        /// <summary>
        /// Must run before Attack, which reads AttackHitInfo without a null check. With zeroDamage
        /// both multipliers are zero. Needs a current attack card or a defense card with a counter
        /// hit type.
        /// </summary>
        public void PrepareAttackHitInfo(bool zeroDamage = false)
        {
            var attackCard = GetAttackCard();
            this.AttackHitInfo = CalculateBattleHitInfo(attackCard, zeroDamage);
        }

        /// <summary>
        /// For an Attack card, the first multiplier comes from AttackParams.Damage and the second
        /// comes from the special path, SpecialConditionDamage. For a Defense card both are
        /// DefenseParams.Damage. The card type then decides which configuration the info receives.
        /// </summary>
        public BattleHitInfo CalculateBattleHitInfo(Model.PlayerBattleCard attackCard, bool zeroDamage = false)
        {
            Debug.Assert(attackCard != null, "Attacking without card");
            var cardType = attackCard.GameData.CardType;
            Debug.Assert(cardType == CardType.Attack 
                         || cardType == CardType.Defense, 
                $"Attack with unsupported card type{cardType}");

            //check if is special attack incase of Defense card and special condition is on attack
            bool isSpecialAttack = IsSpecialAttack(playerController, attackCard, ConditionTimeType.OnPrepareAttack);

            //check skill damage multiplier
            var damageMultiplier = GetSkillDamageMultiplier(attackCard, false, zeroDamage);
            // Passing true selects the special-attack multiplier, so an Attack card carries both
            // values at once.
            var reflectDamageMultiplier =
                cardType == CardType.Attack ? GetSkillDamageMultiplier(attackCard, true, zeroDamage) : damageMultiplier;
            
            var info = new BattleHitInfo(attackCard, damageMultiplier, reflectDamageMultiplier, isSpecialAttack);

            if (cardType == CardType.Attack)
            {
                info.ApplyAttackConfiguration(attackCard.ActionsConfig, attackCard.AttackParams, isSpecialAttack);
            }
            else if (cardType == CardType.Defense)
            {
                info.ApplyCounterAttackConfiguration(attackCard.ActionsConfig);
            }

            return info;
        }

        //caller: AttackAction
        public void Attack(HitDirection direction, bool isLastHit,HitAttackType hitAttackType)
        {
            AttackHitInfo.SetAttackDirection(direction);
            AttackHitInfo.SetIsLastHit(isLastHit);
            AttackHitInfo.SetHitAttackType(hitAttackType);
            AttackHitInfo.ClearAppliedEffects();
            Other.GetHit(AttackHitInfo);

            //apply on hit effects
            if (AttackHitInfo.BlockResult != BattleHitInfo.BlockResultType.Blocked && AttackHitInfo.Card != null)
            {
                if (isLastHit)
                {
                    //if the attack hit that did not be defended, apply on HIT effect
                    var appliedEffects = ApplyOnHitEffect(AttackHitInfo.Card);
                    AttackHitInfo.AddAppliedEffects(appliedEffects);
                }

                playerController.RoundStatistic.IncreaseConsecutiveHit();
            }
            
            // Counter-attacks use Defense cards, so they never notify perks. The attacker's perks
            // get OnHit and the victim's perks get OnGetHit.
            if(AttackHitInfo.Card != null && AttackHitInfo.Card.GameData.CardType == CardType.Attack)
            {
                playerController.PerkController.OnAttackHit(AttackHitInfo, isLastHit, PerkEffectBase.ExecutionType.OnHit);
                playerController.Other.PerkController.OnAttackHit(AttackHitInfo, isLastHit, PerkEffectBase.ExecutionType.OnGetHit);
            }
        }

        //caller: AttackAction
        public void GetHit(BattleHitInfo hitInfo)
        {
            // Only decides the result and queues it. The transaction is added straight to the
            // list, not through AddTransaction, so a hit still queues on a player who is already
            // dead.
            var isBlocking = PlayerBattleState.DefenseState.IsBlockActive;
            var defenseCard = GetDefenseCard();
            var transaction = new BattleActionTransaction(BattleTransactionSource.Battle);
            transaction.SetHitInfo(hitInfo);

            // Only Attack cards can break a block; counter hits from Defense cards cannot.
            if (isBlocking && hitInfo.Card.GameData.CardType == CardType.Attack)
            {
                transaction.SetBreakDefend(IsDefenseBreaking(defenseCard,
                    hitInfo.BreakingDefense,
                    hitInfo.AttackParams.BreakDefenseChance));
            }

            // The interrupt roll happens whether or not the player is blocking.
            if (hitInfo.InterruptAttack)
            {
                transaction.SetInterruptAttack(IsAttackGettingInterrupted(hitInfo.AttackParams.InterruptEnemyAttackChance));

                if (transaction.InterruptAttack)
                {
                    hitInfo.SetIsInterruptSuccess(true);
                }
            }
            
            // An ignored Parry counts as a broken defense. Other ignored categories only get
            // BlockIgnored, which takes no block reduction in GetFinalDamage.
            var isDefenseIgnored = isBlocking && IsDefenseIgnoring(defenseCard, hitInfo.IgnoringDefense);
            if (isDefenseIgnored && defenseCard.ActionsConfig.DefenseCategory == CardDefenseCategory.Parry)
            {
                //set defense breaking result
                transaction.SetBreakDefend(true);
            }

            //update result to hitinfo
            if (transaction.BreakDefend)
            {
                hitInfo.SetBlockResult(BattleHitInfo.BlockResultType.NotBlocked);
            }
            else if (isDefenseIgnored)
            {
                hitInfo.SetBlockResult(BattleHitInfo.BlockResultType.BlockIgnored);
            }
            else if (isBlocking)
            {
                hitInfo.SetBlockResult(BattleHitInfo.BlockResultType.Blocked);
            }
            else
            {
                hitInfo.SetBlockResult(BattleHitInfo.BlockResultType.NotBlocked);
            }

            // The final damage already includes reflected damage and the tour multiplier.
            // blockingDamage is the part the block absorbed.
            FP blockingDamage;
            hitInfo.SetFinalDamage(GetFinalDamage(hitInfo, out blockingDamage));

            // show full potential damage when success blocked
            hitInfo.SetUnblockedDamage(hitInfo.FinalDamage + blockingDamage);
            playerController.RoundStatistic.OnDamageBlocked(blockingDamage);
            // The change is negative and never capped at MaxHP.
            transaction.SetChangingHP(-hitInfo.FinalDamage, false);
            pendingTransactions.Add(transaction);
        }

        /// <param name="offBalanceDirection"> on defender local direction toward </param>
        public void OnAttackDeflected(HitDirection offBalanceDirection)
        {
            var transaction = new BattleActionTransaction(BattleTransactionSource.Battle);
            transaction.SetAttackDeflected(true, offBalanceDirection);
            AddTransaction(transaction);
        }

        /// <summary>
        /// In the batch, a grab overrides a deflect but gives way to any hit.
        /// </summary>
        public void OnGrabbed(CardGetHitType grabGetHitType)
        {
            var transaction = new BattleActionTransaction(BattleTransactionSource.Battle);
            transaction.SetGrabbed(grabGetHitType);
            AddTransaction(transaction);
        }
        
        /// <summary>
        /// Takes a positive amount and queues it as a negative change.
        /// </summary>
        public void ReduceHP(FP reducingHP, BattleTransactionSource source)
        {
            ModifyHP(-reducingHP, source, false);
        }

        /// <summary>
        /// With checkMaxHP false, healing can push HP above MaxHP.
        /// </summary>
        public void AddHP(FP addingHP, BattleTransactionSource source, bool checkMaxHP)
        {
            ModifyHP(addingHP, source, checkMaxHP);
        }

        public void ReduceStamina(FP reducingStamina, BattleTransactionSource source)
        {
            ModifyStamina(-reducingStamina, source);
        }
        
        public void AddStamina(FP addingStamina, BattleTransactionSource source)
        {
            ModifyStamina(addingStamina, source);
        }
        
        /// <summary>
        /// Takes effect at once, skipping the queue and the MaxStamina clamp, and raises the event
        /// even if the value is unchanged.
        /// </summary>
        public void SetStamina(FP stamina)
        {
            CurrentStamina = stamina;
            StaminaChanged?.Invoke(CurrentStamina);
        }

        /// <summary>
        /// Applies queued transactions in the order they were added, each on its own, then applies
        /// the totals once. Several hits, heals or stamina changes from the same step therefore
        /// produce at most one HPChanged and one battle-state reaction.
        /// </summary>
        public void ProcessPendingTransactions()
        {
            var previousHP = CurrentHP;
            var previousStamina = CurrentStamina;

            //for killing info
            var killingSource = BattleTransactionSource.None;
            BattleHitInfo lastBattleHitInfo = null;
            var breakDefend = false;
            var interruptedAttack = false;

            var parried = false;
            var offBalanceDirection = HitDirection.None;
            CardGetHitType grabGetHitType = null;
            
            //kingdom perk 13 : collect extra hp status
            var extraHP = playerController.StatusEffectController.GetEffect<ExtraHP>();

            BattleActionTransaction lastHealing = null;
            BattleActionTransaction lastDamage = null;
            foreach (var transaction in pendingTransactions)
            {
                var modifyingHP = transaction.ChangingHP;
                if (modifyingHP < FP.Zero)
                {
                    //getting hurt
                    lastDamage = transaction;
                    killingSource = transaction.Source;

                    //against AI : damage never drops hp below one
                    if (playerController.Other.IsAI && CurrentHP + modifyingHP < FP.One)
                    {
                        modifyingHP = -(CurrentHP - FP.One);
                    }

                    // This is the damage after the AI cap. Statistics and the ExtraHP effect both
                    // use it.
                    var realDamageHP = -modifyingHP;
                    WasHit = true;

                    //calculates round statistic
                    playerController.RoundStatistic.OnDamageTaken(transaction.Source, realDamageHP);

                    //kingdom perk 13: extra hp deduction
                    if (extraHP != null)
                    {
                        extraHP.DeductHP(realDamageHP);
                    }
                }
                else if (modifyingHP > FP.Zero)
                {
                    //recovery
                    lastHealing = transaction;
                }

                // Zero changes skip both the HP update and TransactionModifyHP.
                if (modifyingHP != FP.Zero)
                {
                    var newHP = CurrentHP + modifyingHP;
                    // Example: MaxHP 100, HP 95 and a capped heal of 10 becomes 5. If HP is
                    // already above MaxHP, the change becomes zero, so a capped heal never lowers
                    // HP.
                    if (modifyingHP > FP.Zero && transaction.CheckMaxHP
                                              && newHP > MaxHP)
                    {
                        modifyingHP = MaxHP - CurrentHP;
                        if (modifyingHP < FP.Zero)
                        {
                            modifyingHP = FP.Zero;
                        }
                    }

                    // HP may go negative while the loop runs. It is clamped only after the loop,
                    // so TransactionModifyHP handlers can see a negative value.
                    CurrentHP += modifyingHP; 
                    TransactionModifyHP?.Invoke(transaction);
                }

                // Stamina is summed without limits. Only the upper bound is enforced after the
                // loop.
                CurrentStamina += transaction.ChangingStamina;

                // The last hit in the batch becomes the reported hit. Break and interrupt are true
                // if any hit in the batch set them.
                if (transaction.HitInfo != null)
                {
                    lastBattleHitInfo = transaction.HitInfo;

                    if (transaction.BreakDefend)
                    {
                        breakDefend = true;
                    }

                    if (transaction.InterruptAttack)
                    {
                        interruptedAttack = true;
                    }
                }

                if (transaction.AttackDeflected)
                {
                    parried = true;
                    offBalanceDirection = transaction.OffBalanceDirection;
                }

                if (transaction.GrabGetHitType != null)
                {
                    grabGetHitType = transaction.GrabGetHitType;
                }
            }

            // The list is cleared before events fire, so transactions queued by handlers go to the
            // next batch.
            pendingTransactions.Clear();

            #region apply changes
            if (CurrentHP < FP.Zero)
            {
                CurrentHP = FP.Zero;
            }

            if (CurrentStamina > MaxStamina)
            {
                CurrentStamina = MaxStamina;
            }

            // Compares net values. Example: 20 damage and 20 healing in one batch raise
            // TransactionModifyHP twice but HPChanged not at all.
            if (CurrentHP != previousHP)
            {
                var transaction = CurrentHP > previousHP ? lastHealing : lastDamage;
                HPChanged?.Invoke(transaction);
            }

            if (CurrentStamina != previousStamina)
            {
                StaminaChanged?.Invoke(CurrentStamina);
            }

            #endregion

            #region update killing info

            // Writes to the attacker's controller, using the card of the last hit in the batch.
            if (lastBattleHitInfo != null && lastBattleHitInfo.Card != null)
            {
                if (IsDead) 
                {
                    // kill by battle hit attack
                    playerController.Other.BattleController.LastKillingAttackCardId = lastBattleHitInfo.Card.GameDataID;
                }

                playerController.Other.BattleController.LastHitAttackCardId = lastBattleHitInfo.Card.GameDataID;
            }

            // The source is that of the last damaging transaction in the batch that caused death.
            // Later batches do not overwrite it.
            if (IsDead && KillingSource == BattleTransactionSource.None)
            {
                KillingSource = killingSource;
            }

            #endregion

            #region modify battle state

            // specially handle battle result on defeat
            // (defense fails to preserve super armors when dying from attack hit)
            if (lastBattleHitInfo != null)
            {
                // On death, break and interrupt are forced so the final hit always gets the full
                // hit reaction.
                if (IsDead)
                {
                    breakDefend = true;
                    interruptedAttack = true;
                }

                // Only one state path runs per batch, in the order hit, then grab, then deflect.
                playerController.StatusEffectController.OnGetHit(lastBattleHitInfo);
                PlayerBattleState.OnGetHit(lastBattleHitInfo, breakDefend, interruptedAttack);
                playerController.RoundStatistic.BreakConsecutiveHit();
            }
            else if (grabGetHitType != null)
            {
                PlayerBattleState.OnGrabbed(grabGetHitType);
            }
            else if (parried)
            {
                Debug.Assert(AttackHitInfo != null, "player should attacking and has AttackHitInfo when parried");
                PlayerBattleState.OnAttackDeflected(offBalanceDirection);
            }

            #endregion
        }

        /// <summary>
        ///     Queue transaction to pending transaction list
        /// </summary>
        private void AddTransaction(BattleActionTransaction transaction)
        {
            Debug.Assert(!IsDead, "Adding transaction to dead player not allowed");
            if (IsDead)
            {
                return;
            }

            pendingTransactions.Add(transaction);
        }

        //캐릭터 피부별 ATK, DEF 증감치 적용한 값기준으로 Damage 계산
        public FP GetFinalDamage(BattleHitInfo hitInfo, out FP blockingDamage)
        {
            UpdateAttackHitDamageCalculationInfo(hitInfo);

            var baseDamage = GetBaseDamage(hitInfo);
            
            // The reduction comes from this player's perks (the victim); the increase comes from
            // the opponent's (the attacker).
            var finalDamageReduction = playerController.PerkController.EffectValues.FinalDamageReduction;
            var finalDamageIncrease = playerController.Other.PerkController.EffectValues.FinalDamageIncrease;

            //calculate damage after card damage multiplier and status effect damage adjustment
            FP finalAttackDamage = baseDamage * hitInfo.SkillDamageMultiplier * (FP.One + finalDamageIncrease - finalDamageReduction);

            FP blockingDamageReductionRatio = FP.Zero;
            
            // Only a Blocked result reduces damage; BlockIgnored and NotBlocked take the full
            // amount.
            if (hitInfo.BlockResult == BattleHitInfo.BlockResultType.Blocked)
            {
                blockingDamageReductionRatio = PlayerBattleState.DefenseState.DamageReductionPercentage;
            }

            blockingDamage = FP.Floor(finalAttackDamage * blockingDamageReductionRatio);
            
            // Reflected damage is added after the block and the tour multiplier, so neither
            // affects it.
            var reflectDamage = GetReflectDamage(hitInfo.Card);
            
            //add tour special mode damage multiplier
            var additionalDamageMultiplier = MonoSingleton<MainGameplayManager>.Instance.TourSpecialMode.DamageMultiplier;

            FP tempHP = (finalAttackDamage - blockingDamage) * additionalDamageMultiplier;

            FP finalDamage = FP.Floor(tempHP + reflectDamage);

            return finalDamage;
        }

        //공격 히트시점에서 피격 정보 갱신
        private void UpdateAttackHitDamageCalculationInfo(BattleHitInfo hitInfo)
        {
            Debug.Assert(hitInfo != null, "Attack without hit info prepared");

            var isSpecialAttack = IsSpecialAttack(playerController.Other, hitInfo.Card, ConditionTimeType.OnHit);
            hitInfo.SetIsSpecialAttack(hitInfo.IsSpecialAttack || isSpecialAttack);

            //set attack power
            hitInfo.SetBaseATK(Other.stats.ATK);
        }

        //get base damage
        private FP GetBaseDamage(BattleHitInfo hitInfo)
        {
            // (공격력 - 방어력) 
            var attackPower = hitInfo.AttackPower;
            var defPower = this.stats.DEF;
            var minMaxDamage = attackPower - defPower;

            //damage min max 적용
            FP minDamage = FP.Floor(this.stats.MaxHP * Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.BaseDamageMinFP);
            FP maxDamage = FP.Floor(this.stats.MaxHP * Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.BaseDamageMaxFP);

            if (minMaxDamage < minDamage)
            {
                minMaxDamage = minDamage;
            }
            else if (minMaxDamage > maxDamage)
            {
                minMaxDamage = maxDamage;
            }

            Debug.Assert(hitInfo.SkillDamageMultiplier == FP.Zero || attackPower > FP.Zero,
                "ATK power not assigned on non-zero damage hit");

            return minMaxDamage;
        }
        
        //공격시 사용되는 카드
        private Model.PlayerBattleCard GetAttackCard()
        {
            var attackCard = GetCurrentCardByType(CardType.Attack);
            if (attackCard == null)
            {
                //카운터펀치인 경우
                attackCard = GetDefenseCard();
                if (attackCard != null)
                {
                    if (attackCard.ActionsConfig.CounterGetHitType == null)
                        attackCard = null;
                }
            }

            return attackCard;
        }

        //방어시 사용되는 카드
        private Model.PlayerBattleCard GetDefenseCard()
        {
            return GetCurrentCardByType(CardType.Defense);
        }
        
        /// <summary>
        /// A matching secondary card wins. A secondary card of another type does not hide the
        /// primary. Example: primary Defense and secondary Attack; asking for Defense returns the
        /// primary.
        /// </summary>
        private Model.PlayerBattleCard GetCurrentCardByType(CardType type)
        {
            Model.PlayerBattleCard result = null;

            // 2장 이상이면 항상 서브카드 우선 적용
            if (PlayerBattleState.SecondaryCard != null
                && PlayerBattleState.SecondaryCard.GameData.CardType == type)
            {
                result = PlayerBattleState.SecondaryCard;
            }

            // 1장만 있는 경우
            else if (PlayerBattleState.PrimaryCard != null
                     && PlayerBattleState.PrimaryCard.GameData.CardType == type)
            {
                result = PlayerBattleState.PrimaryCard;
            }

            return result;
        }

        /// <summary>
        /// Any animation end clears the mid-air flag, as does a jump end.
        /// </summary>
        private void OnAnimationEvent(AnimationEvent animationEvent, object payload)
        {
            switch (animationEvent.EventType)
            {
                case AnimationEventType.AnimationEnd:
                    IsMidAir = false;
                    break;
                case AnimationEventType.JumpStart:
                    IsMidAir = true;
                    break;
                case AnimationEventType.JumpEnd:
                    IsMidAir = false;
                    break;
            }
        }

        //스페셜 공격인지 체크
        private bool IsSpecialAttack(PlayerController attacker, Model.PlayerBattleCard attackCard, ConditionTimeType timing)
        {
            if (attackCard.GameData.CardType == CardType.Defense
                || attackCard.ActionsConfig.SpecialAttackCondition == null)
            {
                return false;
            }
            
            return attackCard.ActionsConfig.SpecialAttackCondition.IsSpecialAttack(attacker, attackCard, timing);
        }

        /// <summary>
        ///     처치 성공시 Player.ApplyOnKill() 에서 처리됨 
        /// </summary>
        private List<StatusEffect> ApplyOnHitEffect(Model.PlayerBattleCard attackCard)
        {
            List<StatusEffect> addedEffects = null;
            foreach (var effect in attackCard.ActionsConfig.OnHitEffects)
            {
                var addedStatus = effect.Apply(playerController, attackCard);
                if (addedStatus != null)
                {
                    if (addedEffects == null)
                    {
                        addedEffects = new List<StatusEffect>();
                    }
                    
                    addedEffects.Add(addedStatus);
                }
            }

            return addedEffects;
        }

        /// <summary>
        /// Both HP and stamina changes go through AddTransaction, so they are dropped once the
        /// player is dead.
        /// </summary>
        private void ModifyHP(FP modifyingHP, BattleTransactionSource source, bool checkMaxHP)
        {
            var actionTransaction = new BattleActionTransaction(source);
            actionTransaction.SetChangingHP(modifyingHP, checkMaxHP);
            AddTransaction(actionTransaction);
        }

        private void ModifyStamina(FP modifyingStamina, BattleTransactionSource source)
        {
            var actionTransaction = new BattleActionTransaction(source);
            actionTransaction.SetChangingStamina(modifyingStamina);
            AddTransaction(actionTransaction);
        }

        /// <summary>
        /// Adds the card's break chance when the categories match. For Block it also adds the
        /// attacker's perk bonus. Example: 0.3 + 0.1 = 0.4 against a roll of 0.35 breaks the block.
        /// </summary>
        private bool IsDefenseBreaking(Model.PlayerBattleCard defenseCard, CardDefenseCategory cardBreakingDefense, FP cardBreakingDefenseChance)
        {
            var breaking = false;
            FP breakingChance = FP.Zero;

            if (defenseCard != null
                && defenseCard.GameData.CardType == CardType.Defense)
            {
                if (defenseCard.ActionsConfig.DefenseCategory == cardBreakingDefense)
                {
                    // breaking defense caused by attack hit
                    breakingChance += cardBreakingDefenseChance;
                }

                if (defenseCard.ActionsConfig.DefenseCategory == CardDefenseCategory.Block)
                {
                    // breaking defense caused by perk effect
                    breakingChance += Other.playerController.PerkController.EffectValues.BlockBreakChanceIncrease;
                }
            }

            // A random value is drawn on every call, even when the chance is zero. Adding or
            // skipping calls shifts every later value from the shared randomizer.
            var value = MonoSingleton<MainGameplayManager>.Instance.Randomizer.NextFP();
            breaking = breakingChance >= value;

            return breaking;
        }
        
        /// <summary>
        /// True only when the defense card's category equals the category the attack ignores.
        /// </summary>
        private bool IsDefenseIgnoring(Model.PlayerBattleCard defenseCard, CardDefenseCategory ignoringDefense)
        {
            var ignoring = false;
            
            // has defense card
            if(defenseCard != null 
               && defenseCard.GameData.CardType == CardType.Defense)
            {
                // when applied attack ignores defense ex) parry
                if(defenseCard.ActionsConfig.DefenseCategory == ignoringDefense)
                    ignoring = true;
            }

            return ignoring;
        }

        /// <summary>
        /// Rolls only for Attack cards whose Stoppable flag is false or while
        /// UnstoppableAttackDuration is active. Otherwise it returns false without drawing a random
        /// value.
        /// </summary>
        private bool IsAttackGettingInterrupted(FP interruptingChance)
        {
            var interrupt = false;
            var attackCard = this.GetAttackCard();

            var hasUnstoppableAttackEffect = playerController.StatusEffectController.HasEffect<UnstoppableAttackDuration>();

            // attack card,
            if (attackCard != null
                && attackCard.GameData.CardType == CardType.Attack)
            {
                if (attackCard.ActionsConfig.Stoppable == false || hasUnstoppableAttackEffect == true) 
                {
                    FP roll = MonoSingleton<MainGameplayManager>.Instance.Randomizer.NextFP();
                    interrupt = interruptingChance >= roll;
                }
            }

            return interrupt;
        }

        /// <returns> returns skill damage multiplier by skill type (special skill, normal attack, defense)</returns>
        private FP GetSkillDamageMultiplier(Model.PlayerBattleCard attackCard, bool isSpecialAttack, bool zeroDamage = false)
        {
            var isCounterAttack = attackCard.GameData.CardType == CardType.Defense;
            Debug.Assert(!isCounterAttack || Other.AttackHitInfo != null || zeroDamage,
                "Counter attack while enemy is not attacking");
            
            
            FP damageMultiplier = FP.Zero;

            if(!zeroDamage)
            {
                if (isSpecialAttack && !isCounterAttack)
                {
                    damageMultiplier = GetSpecialAttackPowerMultiplier(attackCard);
                }
                else
                {
                    damageMultiplier = GetNormalAttackPowerMultiplier(attackCard);
                }
            }

            return damageMultiplier;
        }

        /// <returns>
        /// if attack card(counter attack) cause damage to battle partner returns reflect amount
        /// otherwise, zero
        /// </returns>
        private FP GetReflectDamage(Model.PlayerBattleCard attackCard)
        {
            var isCounterAttack = attackCard.GameData.CardType == CardType.Defense;
            FP reflectDamage = FP.Zero;
            if (isCounterAttack && AttackHitInfo != null)
            {
                reflectDamage = AttackHitInfo.UnblockedDamage * attackCard.DefenseParams.DamageReflection;
            }

            return reflectDamage;
        }

        /// <summary>
        /// Attack cards read AttackParams.Damage and Defense cards read DefenseParams.Damage. Any
        /// other type yields zero.
        /// </summary>
        private FP GetNormalAttackPowerMultiplier(Model.PlayerBattleCard attackCard)
        {
            FP skillPowerMultiplier = FP.Zero;
            if (attackCard.GameData.CardType == CardType.Attack)
            {
                skillPowerMultiplier = attackCard.AttackParams.Damage;
            }
            else if ( attackCard.GameData.CardType == CardType.Defense)
            {
                skillPowerMultiplier = attackCard.DefenseParams.Damage;
            }
            else
            {
                //not reach
            }

            return skillPowerMultiplier;
        }

        /// <summary>
        /// Only Attack cards have a special multiplier; any other type yields zero.
        /// </summary>
        private FP GetSpecialAttackPowerMultiplier(Model.PlayerBattleCard attackCard)
        {
            FP skillPowerMultiplier = FP.Zero;
            if (attackCard.GameData.CardType == CardType.Attack)
            {
                skillPowerMultiplier = attackCard.AttackParams.SpecialConditionDamage;
            }
            else
            {
                //not reach
            }

            return skillPowerMultiplier;
        }

        /// <summary>
        /// Shows both the raw fixed-point value and its float form.
        /// </summary>
        public override string ToString()
        {
            var info = $"Current HP : {CurrentHP.RawValue}({CurrentHP.AsFloat()}) " +
                       $"Current Stamina {CurrentStamina.RawValue}({CurrentStamina.AsFloat()})";

            return info;
        }
    }

    /// <summary>
    /// One request slot per layer. The active request is the first one set in ascending layer
    /// order, and Idle is used when no slot is set.
    /// </summary>
    public class LayeredAnimationController
    {
        public event Action<AnimationLayer, AnimationState, AnimStateParams> AnimationPlayStarted;
        public event Action<AnimationState> AnimationEnded;

        /// <summary>
        /// Sets itself as the payload so an animation end event can be matched to this exact
        /// request by reference.
        /// </summary>
        public class AnimationInfo
        {
            public readonly AnimationLayer Layer;
            public readonly AnimationState Animation;
            public readonly AnimStateParams Parameters;

            public AnimationInfo(AnimationLayer layer, AnimationState animation, AnimStateParams parameters)
            {
                Layer = layer;
                Animation = animation;
                Parameters = parameters;
                // A parameters object passed in has its Payload overwritten, so reusing one object
                // for two requests leaves it pointing at the later request.
                if (Parameters == null)
                {
                    Parameters = new AnimStateParams();
                }

                // set layered animation info to payload
                Parameters.Payload = this;
            }
        }

        /// <summary>
        /// A single shared instance, compared by reference in PlayActiveAnimation.
        /// </summary>
        private readonly AnimationInfo DefaultAnimation =
            new AnimationInfo(AnimationLayer.Primary, AnimationState.Idle, null);

        private readonly AnimationController animationController;
        /// <summary>
        /// Sorted so that iteration follows ascending layer order.
        /// </summary>
        private readonly SortedDictionary<AnimationLayer, AnimationInfo> animations;
        public AnimationInfo CurrentAnimation { get; private set;}

        /// <summary>
        /// Clear puts a key in for every layer before events can arrive.
        /// </summary>
        public LayeredAnimationController(AnimationController animationController)
        {
            this.animationController = animationController;
            animations = new SortedDictionary<AnimationLayer, AnimationInfo>();

            Clear();
            animationController.AnimationEventTriggered += OnAnimationEvent;
        }

        //clear all animation layer
        public void Clear()
        {
            foreach (var val in Enum.GetValues(typeof(AnimationLayer)))
            {
                animations[(AnimationLayer)val] = null;
            }

            SetCurrentAnimation(null);
        }

        // play animation, if there are not any layers currently, animation will start
        public void PlayAnimation(AnimationLayer layer, AnimationState animation, AnimStateParams parameters)
        {
            animations[layer] = new AnimationInfo(layer, animation, parameters);

            if (PlayActiveAnimation(false))
            {
                AnimationPlayStarted?.Invoke(layer, animation, parameters);
            }
        }
        
        // clear animation at the layer, current animation updated to previous(or default)
        public void ClearAnimation(AnimationLayer layer, bool allowDefaultAnimation = true)
        {
            animations[layer] = null;
            PlayActiveAnimation(allowDefaultAnimation);
        }

        /// <summary>
        /// Payload and state must both match, so an end event from an older request does not clear
        /// a newer one. Idle is not forced afterward.
        /// </summary>
        private void OnAnimationEvent(AnimationEvent e, object payload)
        {
            if (e.EventType == AnimationEventType.AnimationEnd
                && payload == CurrentAnimation
                && e.State == CurrentAnimation.Animation)
            {
                ClearAnimation(CurrentAnimation.Layer, false);
            }
        }

        //if can play, will return will
        private bool PlayActiveAnimation(bool allowDefaultAnimation)
        {
            var newAnimation = GetActiveAnimation();
            var didAnimationStart = (newAnimation != CurrentAnimation && (allowDefaultAnimation || newAnimation != DefaultAnimation));

            if (didAnimationStart)
            {
                // The old request's AnimationEnded fires before the new one is sent to the
                // animation controller.
                SetCurrentAnimation(newAnimation);
                animationController.SetNextAnimation(newAnimation.Animation, newAnimation.Parameters);
            }

            return didAnimationStart;
        }

        private void SetCurrentAnimation(AnimationInfo animation)
        {
            if (CurrentAnimation != null)
            {
                AnimationEnded?.Invoke(CurrentAnimation.Animation);
            }

            CurrentAnimation = animation;
        }

        /// <summary>
        /// Takes the first non-null slot; the break stops lower-priority layers from overriding it.
        /// </summary>
        private AnimationInfo GetActiveAnimation()
        {
            var currentAnimation = DefaultAnimation;
            
            //play top layered animation
            foreach (var kv in animations)
            {
                if (kv.Value != null)
                {
                    currentAnimation = kv.Value;
                    break;
                }
            }

            return currentAnimation;
        }
    }
}
