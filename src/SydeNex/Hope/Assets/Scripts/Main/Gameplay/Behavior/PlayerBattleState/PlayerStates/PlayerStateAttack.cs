/*
 * Plays an attack card as a primary battle state. Its action chain runs in the order walk toward
 * the enemy, shank, attack and wait for recovery, and each step is skipped when its own check
 * declines. The phase moves from PreHitting at start, to Hitting through OnAttackStarted, to
 * Ending through OnLastHitEnded. The controller reads the phase through IsStoppable to decide
 * whether a hit interrupts the attack. Reset returns the phase to None and the recovery duration
 * to zero after each run.
 */
using System;
using System.Linq;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerBattleActions;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;
using TrueSync;
using UnityEngine;
using AnimationState = TaltaTix.Hope.Battle.AnimationState;

namespace TaltaTix.Hope.MainGameplay.PlayerBattleStates
{
	public class PlayerStateAttack : PlayerBattleState
	{
		public enum AttackPhase
		{
			None, PreHitting, Hitting, Ending
		}

		public event Action AttackEnded;

		public PlayerStateAttack( PlayerBattleStateController playerBattleStateController ) : base( playerBattleStateController )
		{}

		public override bool IsPrimaryState => true;
		public override PlayerBattleStateTypes StateType => PlayerBattleStateTypes.Attack;

		public AttackPhase CurrentPhase { get; private set; }

		public bool IsStoppable
		{
			get
			{
				Debug.Assert( IsRunning && ( CurrentCard != null ), "This should not be called while not attacking" );

				// Example: a card without Stoppable can still be interrupted during PreHitting or
				// Ending, but not during Hitting.
				return CurrentCard.ActionsConfig.Stoppable || ( CurrentPhase != AttackPhase.Hitting );
			}
		}

		public FP RecoveryDuration { get; private set; }

		public virtual bool ShouldSkipRecovery => false;

        /// <summary>
        /// IsAbnormalAttack reports true only for the attack types listed here, and only Shank is
        /// listed.
        /// </summary>
        private readonly CardAttackType[] CustomLogicAttacks = { CardAttackType.Shank };

		public void OnAttackStarted()
		{
			SetCurrentPhase( AttackPhase.Hitting );
		}

		public void OnLastHitEnded()
		{
			SetCurrentPhase( AttackPhase.Ending );
		}

		public bool IsAttackHasKick()
		{
			PlayerController playerController = PlayerBattleStateController.PlayerController;
			AnimationState state = playerController.AnimationController.CurrentState;

			// Returns false whenever this state is not running, whatever the animation holds.
			return IsRunning && playerController.AnimationController.IsEventExists( state, AnimationEventType.StabKick );
		}

		public bool IsAbnormalAttack( CardAttackType attackType )
		{
			return CustomLogicAttacks.Contains( attackType );
		}

		public void SetRecoveryDuration( FP duration )
		{
			RecoveryDuration = duration;
		}

		protected override void AddActions()
		{
			AddNextAction( new WalkTowardEnemy() );
			AddNextAction( new AttackShank() );
			AddNextAction( new Attack() );
			AddNextAction( new WaitForRecoveryDuration() );
		}

		protected override void OnStarting()
		{
			base.OnStarting();

			// The attack hit info is prepared before any action runs, and the controller may later
			// mark it as interrupted.
			PlayerBattleStateController.PlayerController.BattleController.PrepareAttackHitInfo( false );

			SetCurrentPhase( AttackPhase.PreHitting );
		}

		protected override void OnEnding()
		{
			base.OnEnding();

			// Raised from OnEnding, which EndState calls before it clears the card, the action or
			// the phase, so handlers still see this run's values.
			if( AttackEnded != null )
			{
				AttackEnded();
			}
		}

		protected override void Reset()
		{
			base.Reset();

			CurrentPhase = AttackPhase.None;
			RecoveryDuration = FP.Zero;
		}

		private void SetCurrentPhase( AttackPhase phase )
		{
			CurrentPhase = phase;
		}
	}
}
