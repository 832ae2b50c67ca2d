/*
 * Holds the data for the get-hit primary state: the latest hit, defense-break and deflection
 * flags, the stun effect found at hit time, and a pending non-interruptible hit type. It runs
 * get-hit, knockdown-wait and stun-wait actions in that order. Each notification method first
 * resets, then writes its own values, then sets isResetSkipping to IsRunning. While the state
 * runs, this makes the next Reset keep those values once. OnStarting marks the round as ending
 * when the player is dead.
 */
namespace TaltaTix.Hope.MainGameplay.PlayerBattleStates
{
	using TaltaTix.Hope.Battle;
	using TaltaTix.Hope.MainGameplay.PlayerBattleActions;
	using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
	using TaltaTix.Hope.UserAuthentication;
	using UnityEngine;
	
	public class PlayerStateGetHit : PlayerBattleState
	{
		public override bool IsPrimaryState { get { return true; } }
		public override PlayerBattleStateTypes StateType { get { return PlayerBattleStateTypes.GetHit; } }

		public BattleHitInfo HitInfo { get; private set; }
		public bool IsDefenseBreaking { get; private set; }
		public bool IsAttackDeflected { get; private set; }
		/// <summary>
		/// A kick is required only for the Stab get-hit type. A knockdown needs a get-hit type
		/// whose Strength is Knockdown.
		/// </summary>
		public bool RequireKick { get { return HitInfo != null && HitInfo.GetHitType == CardGetHitType.Stab; } }
		public bool IsKnockedDown { get { return HitInfo != null && HitInfo.GetHitType != null && HitInfo.GetHitType.Strength == HitStrength.Knockdown; } }
		public HitDirection OffBalanceDirection { get; private set; }
		public bool IsRoundEnding { get; private set; }
		public Stun StunEffect { get; private set; }
		public bool IsInterruptible { get { return NonInterruptibleGetHit == null; } }
		public CardGetHitType NonInterruptibleGetHit { get; private set; }
		public bool IsGetHitStun { get { return StunEffect != null && StunEffect.IsActive; } }
		
		WaitForKnockdownDuration waitForKnockdown;
		bool isResetSkipping;
		bool isLastHitDone = false;
		
		public PlayerStateGetHit(PlayerBattleStateController playerBattleStateController) : base(playerBattleStateController)
		{ }

		public void OnGetHit(BattleHitInfo hitInfo, bool defenseBreaking)
		{
			// A pending non-interruptible type survives the reset below unless the previous hit
			// was marked as the last one, in which case it is dropped.
			CardGetHitType nonInterruptibleGetHit = isLastHitDone == true ? null : NonInterruptibleGetHit;
			isResetSkipping = false;
			// isResetSkipping is cleared first so this Reset always wipes the previous values.
			Reset();
			
			HitInfo = hitInfo;
			IsDefenseBreaking = defenseBreaking;
			StunEffect = PlayerBattleStateController.PlayerController.StatusEffectController.GetEffect<Stun>();
			NonInterruptibleGetHit = nonInterruptibleGetHit;

			isLastHitDone = hitInfo.IsLastHit;

			// While the state is running, the next Reset keeps these values instead of clearing
			// them.
			isResetSkipping = IsRunning;
		}

		public void OnAttackDeflected(HitDirection offBalanceDirection)
		{
			isResetSkipping = false;
			Reset();

			IsAttackDeflected = true;
			OffBalanceDirection = offBalanceDirection;

			isResetSkipping = IsRunning;
		}

		/// <summary>
		/// Replaces any pending type, making IsInterruptible false until an unskipped Reset, a hit
		/// that follows a last hit, or a start while dead clears it.
		/// </summary>
		public void OnNonInterruptibleGetHit(CardGetHitType getHitType)
		{
			isResetSkipping = false;
			Reset();

			// always overrides the next get hit.
			NonInterruptibleGetHit = getHitType;

			isResetSkipping = IsRunning;
		}

		/// <summary>
		/// The kick is forwarded only when the current action is GetHit; otherwise the assert fires
		/// and nothing else happens.
		/// </summary>
		public void OnStabKick()
		{
			bool succeededToStabKick = CurrentAction is GetHit;
			Debug.Assert(succeededToStabKick, "Stab kick should not happen if get hit is not happening");
			if (succeededToStabKick)
			{
				GetHit getHit = CurrentAction as GetHit;
				getHit.OnStabKick();
			}
		}

		protected override void AddActions()
		{
			AddNextAction(new GetHit());
			waitForKnockdown = new WaitForKnockdownDuration();
			AddNextAction(waitForKnockdown);
			AddNextAction(new WaitForStunEffectEnd());
		}

		/// <summary>
		/// When skipping, only the base state is reset. The flag is then cleared, so a skip covers
		/// a single Reset.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			if (isResetSkipping == false)
			{
				HitInfo = null;
				IsDefenseBreaking = false;
				IsAttackDeflected = false;
				OffBalanceDirection = HitDirection.None;
				IsRoundEnding = false;
				StunEffect = null;
				isLastHitDone = false;
				NonInterruptibleGetHit = null;
			}
			isResetSkipping = false;
		}

		protected override void OnStarting()
		{
			base.OnStarting();
			// A dead player's hit ends the round, and any pending non-interruptible hit is
			// dropped.
			if(PlayerBattleStateController.PlayerController.BattleController.IsDead)
			{
				IsRoundEnding = true;
				NonInterruptibleGetHit = null;
			}
		}
	}
}
