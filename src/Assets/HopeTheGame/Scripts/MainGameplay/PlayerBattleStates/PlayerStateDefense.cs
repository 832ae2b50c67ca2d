/*
 * Drives the defend primary state through a fixed chain of actions: initial effect, the defense
 * variants, counter attack, repeat, then waiting for the animation to end. Public setters and
 * callbacks record the block or dodge window, the damage reduction fraction, success and
 * counter-attack progress. A repeat saves the current card and sets IsDefenseRepeating, so
 * GetNextState returns Defend again. OnStarting then restores that saved card when the state
 * restarts without one. Reset clears the per-run flags but keeps RepeatCount across consecutive
 * repeats.
 */
namespace TaltaTix.Hope.MainGameplay.PlayerBattleStates
{
	using System.Linq;
	using System.Collections.Generic;
	using TaltaTix.Hope.Battle;
	using TaltaTix.Hope.MainGameplay.Manager;
	using TaltaTix.Hope.MainGameplay.Model;
	using TaltaTix.Hope.MainGameplay.PlayerBattleActions;
	using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
	using TaltaTix.Hope.UserAuthentication;
	using UnityEngine;
	using TrueSync;
	using AnimationEvent = TaltaTix.Hope.Battle.AnimationEvent;

	public class PlayerStateDefense : PlayerBattleState
	{
		public override bool IsPrimaryState { get { return true; } }
		public override PlayerBattleStateTypes StateType { get { return PlayerBattleStateTypes.Defend; } }

		/// <summary>
		/// Raised by OnDefenseSuccess with the current card's defense category, after the round
		/// statistics have been updated.
		/// </summary>
		public event System.Action<CardDefenseCategory> DefenseSuccess;
		public bool IsDefenseSuccess { get; private set; }

		public bool IsCounterAttacking { get; private set; }
		public bool IsCounterAttackTriggered { get; private set; }
		public AnimationEvent CounterAttackEvent { get; private set; }

		/// <summary>
		/// Read only by IsAbnormalDefense; SafeApproach and SafeRetreat are the two listed types.
		/// </summary>
		private readonly CardDefenseType[] CustomLogicDefenses = {
			CardDefenseType.SafeApproach,
			CardDefenseType.SafeRetreat,
		};

		public bool IsDefenseActive { get { return IsBlockActive || IsDodgeActive; } }
		public bool IsBlockActive { get; private set; }
		public bool IsDefenseRepeating { get; private set; }
		public bool IsDodgeActive { get; private set; }
		public bool IsDefenseAnimationEnded { get; private set; }
		public int RepeatCount { get; private set; }

		/// <summary>
		/// Parry counts as active only while this state runs, the card is a Parry card and the
		/// block window is open. IsRunning comes first, so CurrentCard is not read while stopped.
		/// </summary>
		public bool IsParryActive { 
			get { 
				return IsRunning && CurrentCard.ActionsConfig.DefenseCategory == CardDefenseCategory.Parry && IsBlockActive; 
			} 
		}

		public FP DamageReductionPercentage { get; private set; }

		TaltaTix.Hope.UserAuthentication.CardDefenseCategory defenseCategory { get { return CurrentCard.ActionsConfig.DefenseCategory; } }

		private PlayerBattleCard repeatingCard;

		public PlayerStateDefense(PlayerBattleStateController playerBattleStateController) : base(playerBattleStateController)
		{ }

		public void OnDefenseSuccess()
		{
			IsDefenseSuccess = true;
			CardDefenseCategory category = CurrentCard.ActionsConfig.DefenseCategory;
			PlayerBattleStateController.PlayerController.RoundStatistic.OnDefenseSuccess(category);
			DefenseSuccess?.Invoke(category);
		}
		
		/// <summary>
		/// At most one repeat is requested per run, because Reset clears IsDefenseRepeating. The
		/// random roll in IsRepeatAllowed is drawn before the counter-attack check, so it is
		/// consumed even when a counter attack prevents the repeat.
		/// </summary>
		public void TryRepeatDefense()
		{
			if(IsDefenseRepeating == false && IsRepeatAllowed() && IsCounterAttacking == false)
			{
				RepeatDefense();
			}
		}

		/// <summary>
		/// Ignored while not running. Otherwise only a BaseDefendAction handles the miss, marks the
		/// hit dodged and adds the dodged damage to round statistics.
		/// </summary>
		public void OnAttackMissed(BattleHitInfo hitInfo)
		{
			if(!IsRunning)
			{
				return;
			}

			if (CurrentAction is BaseDefendAction baseDefendAction)
			{
				baseDefendAction.OnAttackMissed(hitInfo);
				hitInfo.OnDodged();
				PlayerBattleStateController.PlayerController.RoundStatistic.OnDamageDodged();
			}
		}

		/// <summary>
		/// Callers are expected to call this only while a Block or Parry card has its block window
		/// open. With any other current action the cast below yields null.
		/// </summary>
		public void OnGetHit(BattleHitInfo hitInfo)
		{
			Debug.Assert(IsBlockActive, "This should not be called while defense is not active");
			Debug.Assert(defenseCategory == CardDefenseCategory.Block || defenseCategory == CardDefenseCategory.Parry, "should be called only while blocking / parrying");
			BaseDefendAction baseDefend = CurrentAction as BaseDefendAction;
			Debug.Assert(baseDefend != null, "CurrentAction should be Defend while defense is active");
			baseDefend.OnGetHit(hitInfo);
		}

		/// <summary>
		/// Opens the block window with a reduction fraction asserted to lie in 0 to 1 inclusive;
		/// DeactivateDefense closes the window and zeroes the fraction.
		/// </summary>
		public void ActivateDefense(FP damageReductionPercentage)
		{
			Debug.Assert(damageReductionPercentage >= FP.Zero && damageReductionPercentage <= FP.One, "damage reduction value must be between 0 and 1 (both inclusive)");
			IsBlockActive = true;
			DamageReductionPercentage = damageReductionPercentage;
		}
		
		public void DeactivateDefense()
		{
			IsBlockActive = false;
			DamageReductionPercentage = FP.Zero;
		}
		
		public void SetDodgeActive(bool isActive)
		{
			IsDodgeActive = isActive;
		}

		public void SetCounterAttacking(bool counterAttacking)
		{
			Debug.Assert(IsDefenseSuccess, "cannot counter attack on failed defense");
			IsCounterAttacking = counterAttacking;
		}

		public void SetDefenseAnimationEnded(bool animationEnded)
		{
			IsDefenseAnimationEnded = animationEnded;
		}

		public void OnCounterAttackEvent(AnimationEvent animationEvent)
		{
			IsCounterAttackTriggered = true;
			CounterAttackEvent = animationEvent;
		}

		public bool IsAbnormalDefense(CardDefenseType defenseType)
		{
			return CustomLogicDefenses.Contains(defenseType);
		}
		
		/// <summary>
		/// A null CurrentCard here means a repeat restarted the state. The card saved by
		/// RepeatDefense is restored and the saved slot is cleared.
		/// </summary>
		protected override void OnStarting()
		{
			base.OnStarting();
			if (CurrentCard == null)
			{
				Debug.Assert(repeatingCard != null, "CurrentCard missing while not repeating defense");
				CurrentCard = repeatingCard;
				repeatingCard = null;
			}
		}

		/// <summary>
		/// IsDefenseRepeating is read before it is cleared below, so RepeatCount survives only a
		/// reset that follows a repeat. Any other reset sets it back to 0.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			if(IsDefenseRepeating == false)
			{
				RepeatCount = 0;
			}
			IsDefenseSuccess = false;
			IsBlockActive = false;
			DamageReductionPercentage = FP.Zero;
			IsDefenseAnimationEnded = false;
			IsDefenseRepeating = false;
			IsCounterAttacking = false;
			IsCounterAttackTriggered = false;
			CounterAttackEvent = null;
		}

		/// <summary>
		/// Actions are added in this order, which is the order the defend sequence is built in.
		/// </summary>
		protected override void AddActions()
		{   
			AddNextAction(new InitialEffect());
			AddNextAction(new DefendSafeApproach());
			AddNextAction(new DefendSafeRetreat());
			AddNextAction(new DefendBlock());
			AddNextAction(new DefendParry());
			AddNextAction(new DefendDodge());
			AddNextAction(new DefendStepBack());
			AddNextAction(new CounterAttack());
			AddNextAction(new DefenseRepeating());
			AddNextAction(new WaitForDefendAnimationEnd());
		}

		/// <summary>
		/// Returns Defend only when a repeat was requested; every other case returns Idle.
		/// </summary>
		protected override PlayerBattleStateTypes GetNextState()
		{
			PlayerBattleStateTypes next = PlayerBattleStateTypes.Idle;
			
			if(IsDefenseRepeating)
			{
				return PlayerBattleStateTypes.Defend;
			}

			return next;
		}

		/// <summary>
		/// Compares a fixed-point random roll with the card's repeat chance, scaled by every
		/// DefenseRepeatChanceIncrease effect matching the card's category. For example, a chance
		/// of 0.3 with two matching 1.5 multipliers gives 0.675. A roll equal to that value still
		/// repeats because the test is &gt;=.
		/// </summary>
		bool IsRepeatAllowed()
		{
			FP random = MainGameplayManager.Instance.Randomizer.NextFP();
			FP repeatChance = CurrentCard.DefenseParams.RepeatingChance;
			List<DefenseRepeatChanceIncrease> repeatChanceEffects = PlayerBattleStateController.PlayerController.StatusEffectController.GetEffects<DefenseRepeatChanceIncrease>();
			
			FP repeatChanceMultiplier = 1;
			foreach (DefenseRepeatChanceIncrease effect in repeatChanceEffects)
			{
				if (effect.DefenseCategory == CurrentCard.ActionsConfig.DefenseCategory)
				{
					repeatChanceMultiplier *= effect.GetChanceMultiplier();
				}
			}
			
			bool result = repeatChance * repeatChanceMultiplier >= random;
			return result;
		}
		
		/// <summary>
		/// Saves the card for OnStarting to restore, counts the repeat, then moves on to the next
		/// action.
		/// </summary>
		void RepeatDefense()
		{
			IsDefenseRepeating = true;
			repeatingCard = CurrentCard;
			RepeatCount++;
			PerformNextAction();
		}
	}
}
