/*
 * Coordinates one player's battle states in two slots: a primary slot for states whose
 * IsPrimaryState is true and a secondary slot for the rest, each state created once and looked up
 * by type. Card input waits in NextCard until CanConsumeNextCard allows it, is mapped to a state
 * type by card type and is started through GoToState. Hits, deflections, grabs, the arena border
 * and round end decide whether to defend, switch to GetHit or interrupt an attack. Animation
 * events go to the current action of the slot matching their layer, and ended states report back
 * through OnStateEnded, which consumes the queued card or starts the next state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerBattleStates;
using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using Debug = UnityEngine.Debug;
using AnimationEvent = TaltaTix.Hope.Battle.AnimationEvent;

namespace TaltaTix.Hope.MainGameplay
{
	public class PlayerBattleStateController
	{
		private const PlayerBattleStateTypes defaultState = PlayerBattleStateTypes.Idle;

		public delegate void StateChanged( PlayerBattleState oldState, PlayerBattleState newState );
		public event StateChanged PrimaryStateChanged;

		public event Action<BattleHitInfo> GotHit;
		public event Action AttackInterrupted;

		public readonly PlayerStateAttack AttackState;
		public readonly PlayerStateAttack AttackWhileBlockState;
		public readonly PlayerStateDefense DefenseState;
		public readonly PlayerStateSupport SupportState;
		public readonly PlayerStateGetHit GetHitState;
		public readonly PlayerStateIdle IdleState;

		/// <summary>
		/// Holds one instance per state type, and the same objects are reused for every run.
		/// </summary>
		private readonly Dictionary<PlayerBattleStateTypes, PlayerBattleState> states;

		public PlayerBattleStateController( PlayerController playerController )
		{
			PlayerController = playerController;

			states = new Dictionary<PlayerBattleStateTypes, PlayerBattleState>();
			AddState( new PlayerStateIdle( this ) );
			AddState( new PlayerStateSupport( this ) );
			AddState( new PlayerStateGetHit( this ) );
			AddState( new PlayerStateDefense( this ) );
			AddState( new PlayerStateAttack( this ) );
			AddState( new PlayerStateAttackWhileBlock( this ) );

			// Each typed field points at the shared instance in the states map. The
			// AttackWhileBlock instance is a PlayerStateAttackWhileBlock held as a
			// PlayerStateAttack.
			AttackState = GetState<PlayerStateAttack>( PlayerBattleStateTypes.Attack );
			AttackWhileBlockState = GetState<PlayerStateAttackWhileBlock>( PlayerBattleStateTypes.AttackWhileBlock );
			DefenseState = GetState<PlayerStateDefense>( PlayerBattleStateTypes.Defend );
			SupportState = GetState<PlayerStateSupport>( PlayerBattleStateTypes.Support );
			GetHitState = GetState<PlayerStateGetHit>( PlayerBattleStateTypes.GetHit );
			IdleState = GetState<PlayerStateIdle>( PlayerBattleStateTypes.Idle );

			PlayerController.AnimationController.AnimationEventTriggered += OnAnimationEvent;
		}

		/// <summary>
		/// Input is accepted only when nothing is queued, both running states allow selection (an
		/// empty secondary slot counts as allowing), the player is not stunned and neither player
		/// is dead.
		/// </summary>
		public bool IsReadyForInput =>
			( NextCard == null ) &&
			( PrimaryState != null ) && PrimaryState.IsNextCardSelectionAllowed &&
			( ( SecondaryState == null ) || SecondaryState.IsNextCardSelectionAllowed ) &&
			( PlayerController.StatusEffectController.HasEffect<Stun>() == false ) &&
			( PlayerController.BattleController.IsDead == false ) &&
			( Other.PlayerController.BattleController.IsDead == false );

		public PlayerBattleStateController Other => PlayerController.Other.PlayerBattleState;

		public PlayerController PlayerController { get; private set; }

		public PlayerBattleCard NextCard { get; private set; }

		/// <summary>
		/// True only during ConsumeNextCard, so a state ended by the switch to the new card does
		/// not report itself as interrupted.
		/// </summary>
		public bool IsCardConsuming { get; private set; }

		public PlayerBattleCard PrimaryCard => ( PrimaryState != null ) ? PrimaryState.CurrentCard : null;
		public PlayerBattleCard SecondaryCard => ( SecondaryState != null ) ? SecondaryState.CurrentCard : null;

		public bool IsAttacking => isPrimaryAttacking || isSecondaryAttacking;

		public bool IsHitting => isPrimaryHitting || isSecondaryHitting;

		public PlayerBattleState PrimaryState { get; private set; }
		public PlayerBattleState SecondaryState { get; private set; }

		private bool isPrimaryAttacking =>
			( PrimaryState != null ) && ( PrimaryState.StateType == PlayerBattleStateTypes.Attack );

		private bool isSecondaryAttacking =>
			( SecondaryState != null ) && ( SecondaryState.StateType == PlayerBattleStateTypes.AttackWhileBlock );

		/// <summary>
		/// Only the two attack states can be stoppable: the primary Attack state or the secondary
		/// AttackWhileBlock state.
		/// </summary>
		private bool isPrimaryStoppable => isPrimaryAttacking && AttackState.IsStoppable;
		private bool isSecondaryStoppable => isSecondaryAttacking && AttackWhileBlockState.IsStoppable;

		/// <summary>
		/// Hitting lasts from SetIsHitting(true) until the last hit is marked done.
		/// </summary>
		private bool isPrimaryHitting => ( PrimaryState != null ) && PrimaryState.IsHitting && ( PrimaryState.IsLastHitDone == false );
		private bool isSecondaryHitting => ( SecondaryState != null ) && SecondaryState.IsHitting && ( SecondaryState.IsLastHitDone == false );

		public void Init()
		{
			NextCard = null;
			IsCardConsuming = false;

			GoToState( PlayerBattleStateTypes.Idle );
		}

		public void OnCardInput( PlayerBattleCard card )
		{
			// A newer card replaces any queued one. If it cannot be used now, OnStateEnded
			// consumes it later.
			NextCard = card;

			if( CanConsumeNextCard() )
			{
				ConsumeNextCard();
			}
		}

		public void OnArenaBorderReached()
		{
			if( DefenseState.IsRunning )
			{
				// Only step-back defenses end at the border, and the end reports back so the
				// controller picks the next state.
				if( DefenseState.CurrentCard.ActionsConfig.DefenseCategory == CardDefenseCategory.StepBack )
				{
					DefenseState.EndState( true );
				}
			}
		}

		public void OnGetHit( BattleHitInfo hitInfo, bool breakDefense, bool interruptAttack )
		{
			// Any queued card is cancelled first, so a hit always drops pending input.
			if( NextCard != null )
			{
				PlayerController.CancelCard( NextCard );

				NextCard = null;
			}

			// The attack is stoppable when either attack slot is stoppable and the player has no
			// UnstoppableAttackDuration effect. The caller's interruptAttack forces interruption
			// anyway.
			bool isAttackStoppable = ( isPrimaryStoppable || isSecondaryStoppable ) &&
			                         ( PlayerController.StatusEffectController.HasEffect<UnstoppableAttackDuration>() == false );

			bool breaksDefense = DefenseState.IsBlockActive && breakDefense;
			// A block counts only when the defense is active, the hit's BlockResult is not NoBlock
			// and the defense was not broken.
			bool defenseSucceed = !breaksDefense && ( hitInfo.BlockResult != BlockResult.NoBlock ) && DefenseState.IsBlockActive;
			bool supportRunning = SupportState.IsRunning;
			bool attackInterruptible = isAttackStoppable || interruptAttack;

			// A successful defense comes first, then a running support, which always switches to
			// GetHit without breaking defense. Otherwise the hit lands only when the player is not
			// mid-hit or the attack is interruptible. A player hitting with an unstoppable attack
			// keeps its states, and only GotHit fires.
			if( defenseSucceed )
			{
				DefenseState.OnGetHit( hitInfo );

				if( attackInterruptible )
				{
					OnAttackInterrupted();
				}
			}
			else if( supportRunning )
			{
				GetHitState.OnGetHit( hitInfo, false );

				GoToState( PlayerBattleStateTypes.GetHit );
			}
			else if( !IsHitting || attackInterruptible )
			{
				GetHitState.OnGetHit( hitInfo, breaksDefense );
				OnAttackInterrupted( PlayerBattleStateTypes.GetHit );
			}

			if( GotHit != null )
			{
				GotHit( hitInfo );
			}
		}

		public void OnRoundEnded()
		{
			bool cardExist = ( PrimaryCard != null ) || ( SecondaryCard != null );
			bool hasKick = PlayerController.PlayerBattleState.AttackState.IsAttackHasKick();
			bool isHitByStabKick = Other.GetHitState.IsRunning && hasKick;

			// A dead player goes to GetHit unless the get-hit state is already round-ending.
			// Otherwise a player still holding a card returns to Idle, except while this player's
			// running attack animation has a stab kick and the other player is in GetHit.
			if( PlayerController.BattleController.IsDead && ( GetHitState.IsRoundEnding == false ) )
			{
				GoToState( PlayerBattleStateTypes.GetHit );
			}
			else if( cardExist && ( isHitByStabKick == false ) )
			{
				GoToState( PlayerBattleStateTypes.Idle );
			}
		}

		public void OnAttackDeflected( HitDirection offBalanceDirection )
		{
			GetHitState.OnAttackDeflected( offBalanceDirection );
			OnAttackInterrupted( PlayerBattleStateTypes.GetHit );
		}

		public void OnGrabbed( CardGetHitType grabbedGetHitType )
		{
			// A grab drops the secondary state without reporting back, then forces GetHit even
			// when the current get hit is not interruptible.
			if( SecondaryState != null )
			{
				SecondaryState.EndState( false );
				SecondaryState = null;
			}

			GetHitState.OnNonInterruptibleGetHit( grabbedGetHitType );

			GoToState( PlayerBattleStateTypes.GetHit, false );
		}

		public void Update( FP deltaTime )
		{
			if( PrimaryState != null )
			{
				PrimaryState.Update( deltaTime );
			}

			if( SecondaryState != null )
			{
				SecondaryState.Update( deltaTime );
			}
		}

		public bool IsPrimaryStateCard( PlayerBattleCard card )
		{
			PlayerBattleStateTypes stateType = GetCardStateType( card );
			var state = GetState<PlayerBattleState>( stateType );

			return state.IsPrimaryState;
		}

		private void OnAttackInterrupted( PlayerBattleStateTypes nextState = PlayerBattleStateTypes.None )
		{
			// None means the interrupted states report back and let OnStateEnded pick what
			// follows. Any other value ends them without reporting, clears the slots and goes
			// straight to nextState.
			bool noNextState = ( nextState == PlayerBattleStateTypes.None );

			// Captured before the states end, since ending them empties the slots this reads.
			bool isThisTurnAttacked = isPrimaryAttacking || isSecondaryAttacking;

			if( isPrimaryAttacking || isPrimaryHitting )
			{
				PrimaryState.EndState( noNextState );

				if( noNextState == false )
				{
					PrimaryState = null;
				}
			}

			if( isSecondaryAttacking || isSecondaryHitting )
			{
				SecondaryState.EndState( noNextState );
				SecondaryState = null;
			}

			if( noNextState == false )
			{
				GoToState( nextState );
			}

			// The hit info is marked and AttackInterrupted raised only when an attack state was
			// running, not when the player was merely hitting in another state.
			if( isThisTurnAttacked )
			{
				PlayerController.BattleController.AttackHitInfo.SetIsInterrupted( true );

				if( AttackInterrupted != null )
				{
					AttackInterrupted();
				}
			}
		}

		private void ConsumeNextCard()
		{
			IsCardConsuming = true;

			// NextCard is cleared before UseCard and the switch, so no OnStateEnded call during
			// the switch can consume it a second time.
			PlayerBattleCard card = NextCard;
			NextCard = null;

			PlayerController.UseCard( card );

			PlayerBattleStateTypes stateType = GetCardStateType( card );
			GoToState( stateType, card: card );

			IsCardConsuming = false;
		}

		//設定卡片的State，是表演卡片狀態的關鍵
		private PlayerBattleStateTypes GetCardStateType( PlayerBattleCard card )
		{
			// Card types other than Attack, Defense or Support map to Idle. An attack flagged
			// AttackWhileBlocking goes to the AttackWhileBlock state instead of Attack.
			PlayerBattleStateTypes stateType = PlayerBattleStateTypes.Idle;

			CardType cardType = card.GameData.CardType;

			if( cardType == CardType.Attack )
			{
				if( card.ActionsConfig.AttackType.AttackWhileBlocking )
				{
					stateType = PlayerBattleStateTypes.AttackWhileBlock;
				}
				else
				{
					stateType = PlayerBattleStateTypes.Attack;
				}
			}
			else if( cardType == CardType.Defense )
			{
				stateType = PlayerBattleStateTypes.Defend;
			}
			else if( cardType == CardType.Support )
			{
				stateType = PlayerBattleStateTypes.Support;
			}
			else
			{}

			return stateType;
		}

		//设置state
		private void GoToState(
			PlayerBattleStateTypes stateType,
			bool getHitInterruptibleCheck = true,
			PlayerBattleCard card = null
		)
		{
			// A running get hit that is not interruptible blocks a new GetHit, unless the caller
			// turns the check off as OnGrabbed does.
			if(
				( stateType == PlayerBattleStateTypes.GetHit ) &&
				GetHitState.IsRunning &&
				getHitInterruptibleCheck &&
				( GetHitState.IsInterruptible == false )
			)
			{
				return;
			}

			var state = GetState<PlayerBattleState>( stateType );

			Debug.Assert( state != null, "null state should not happen!" );

			if( state.IsPrimaryState )
			{
				PlayerBattleState oldState = PrimaryState;

				if( PrimaryState != null )
				{
					// The queued card is hidden while the old state ends. EndState(false) skips
					// the report, so the OnStateEnded call with None only clears the slot and can
					// neither consume the card nor start another state. The card is restored
					// afterwards.
					PlayerBattleCard pendingCard = NextCard;
					NextCard = null;
					PrimaryState.EndState( false );
					OnStateEnded( PrimaryState, PlayerBattleStateTypes.None );
					NextCard = pendingCard;
				}

				PrimaryState = state;

				if( PrimaryStateChanged != null )
				{
					PrimaryStateChanged( oldState, PrimaryState );
				}
			}
			else
			{
				if( SecondaryState != null )
				{
					SecondaryState.EndState( false );
					OnStateEnded( SecondaryState, PlayerBattleStateTypes.None );
				}

				SecondaryState = state;
			}

			// Starting last means a state with no valid action, which ends at once, reports back
			// to OnStateEnded while its slot still points at it.
			state.Start( card );
		}

		//通过名称取相应state
		private T GetState<T>( PlayerBattleStateTypes stateType )
			where T : PlayerBattleState
		{
			Debug.Assert( states.ContainsKey( stateType ), "Invalid PlayerBattleStateTypes: " + stateType );

			var state = states[ stateType ] as T;

			Debug.Assert( state != null, "null state or invalid state class type" );

			return state;
		}

		private void OnAnimationEvent( AnimationEvent animationEvent, object payload )
		{
			// Payloads without layer info count as primary-layer events.
			var animationInfo = payload as LayeredAnimationController.AnimationInfo;
			AnimationLayer layer = AnimationLayer.Primary;

			if( animationInfo != null )
			{
				layer = animationInfo.Layer;
			}

			// Each event reaches at most one action: the primary action for primary-layer events
			// or the secondary action for secondary-layer events.
			if( ( PrimaryState != null ) && ( PrimaryState.CurrentAction != null ) && ( layer == AnimationLayer.Primary ) )
			{
				PrimaryState.CurrentAction.OnAnimationEvent( animationEvent );
			}
			else if( ( SecondaryState != null ) && ( SecondaryState.CurrentAction != null ) && ( layer == AnimationLayer.Secondary ) )
			{
				SecondaryState.CurrentAction.OnAnimationEvent( animationEvent );
			}
		}

		public void OnStateEnded( PlayerBattleState endedState, PlayerBattleStateTypes nextStateType )
		{
			if( endedState.IsPrimaryState )
			{
				Debug.Assert( PrimaryState != null, "Ending state is not current primary state" );
				PrimaryState = null;
			}
			else
			{
				Debug.Assert( SecondaryState != null, "Ending state is not current secondary state" );
				SecondaryState = null;
			}

			// A follow-up happens only when the primary slot is empty or Idle and the secondary
			// slot is empty. A queued card wins; otherwise the reported next state starts, and
			// None starts nothing.
			if( ( PrimaryState == null ) || ( PrimaryState == IdleState ) )
			{
				if( SecondaryState == null )
				{
					if( CanConsumeNextCard() )
					{
						ConsumeNextCard();
					}
					else if( nextStateType != PlayerBattleStateTypes.None )
					{
						GoToState( nextStateType );
					}
				}
			}
		}

		private bool CanConsumeNextCard()
		{
			if( NextCard == null )
			{
				return false;
			}
			else
			{
				// A card is used only during an active round, when the primary slot is empty or
				// its state allows consumption, and the secondary slot is empty.
				return
					MonoSingleton<MainGameplayManager>.Instance.IsRoundActive &&
					( ( PrimaryState == null ) || PrimaryState.IsNextCardConsumptionAllowed ) &&
					( SecondaryState == null );
			}
		}

		private void AddState( PlayerBattleState state )
		{
			// Dictionary.Add throws on a duplicate StateType, so each state type maps to exactly
			// one instance.
			states.Add( state.StateType, state );
		}
	}
}
