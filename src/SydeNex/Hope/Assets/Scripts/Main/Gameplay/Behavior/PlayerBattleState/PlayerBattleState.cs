/*
 * Runs one battle state as an ordered chain of actions for a single player. Subclasses register
 * their actions once, in the constructor, through AddActions. Start stores the card and begins the
 * first action whose ShouldPerformAction agrees, and each PerformNextAction call ends the current
 * action and starts the next valid one. Update forwards time only to the current action. When the
 * chain runs out, or a caller ends it early, EndState tears the state down, reports the card's
 * outcome to the PlayerController and, unless told not to, hands the next state type to the
 * controller.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.MainGameplay.PlayerBattleActions;
using TaltaTix.Hope.MainGameplay.PlayerBattleStates;
using TrueSync;
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.MainGameplay
{
	public abstract class PlayerBattleState
	{
		public readonly PlayerBattleStateController PlayerBattleStateController;

		/// <summary>
		/// Keys are the insertion index 0, 1, 2 and so on, so GoToNextAction can step through the
		/// actions by incrementing an integer.
		/// </summary>
		private readonly SortedList<int, PlayerBattleAction> actions;

		/// <summary>
		/// -1 means no action is current, so the first advance moves it to 0.
		/// </summary>
		private int currentActionIndex;
		/// <summary>
		/// Stays false while AddActions runs inside the constructor, which is the only window in
		/// which AddNextAction may add actions.
		/// </summary>
		private bool initialized;

		public PlayerBattleState( PlayerBattleStateController playerBattleStateController )
		{
			PlayerBattleStateController = playerBattleStateController;

			actions = new SortedList<int, PlayerBattleAction>();
			AddActions();
			ClearCurrentAction();

			initialized = true;
		}

		public bool IsRunning { get; private set; }

		public PlayerBattleCard CurrentCard { get; protected set; }
		public PlayerBattleAction CurrentAction { get; private set; }

		public bool IsNextCardSelectionAllowed { get; private set; }
		public bool IsNextCardConsumptionAllowed { get; private set; }
		public bool IsHitting { get; private set; }
		public bool IsLastHitDone { get; private set; }

		public abstract bool IsPrimaryState { get; }

		public abstract PlayerBattleStateTypes StateType { get; }

		public void Start( PlayerBattleCard card )
		{
			// Start requires the previous run to have been cleared by EndState or by the
			// constructor, with the index back at -1.
			Debug.Assert( currentActionIndex < 0 && CurrentAction == null, "Invalid starting action state" );
			Debug.Assert(
			    ( card == null ) || ( card == PlayerBattleStateController.PlayerController.LatestCard ),
			    "Consumed card and latest card mismatched"
			);

			CurrentCard = card;
			IsRunning = true;

			OnStarting();

			PerformNextAction();
		}

		public void PerformNextAction()
		{
			Debug.Assert( IsRunning );

			if( CurrentAction != null )
			{
				CurrentAction.EndAction();
			}

			GoToNextValidAction();

			if( CurrentAction != null )
			{
				CurrentAction.Start();
			}
			else
			{
				EndState();
			}
		}

		public void Update( FP deltaTime )
		{
			Debug.Assert( IsRunning, "State is not running" );

			if( CurrentAction != null )
			{
				CurrentAction.Update( deltaTime );
			}
		}

		public void EndState( bool reportBack = true )
		{
			OnEnding();

			Debug.Assert( IsRunning, "EndState while state is not running" );

			PlayerBattleCard card = CurrentCard;
			// These flags are read before anything is cleared, because ending the action and
			// calling Reset below would change what they depend on.
			var defenseState = this as PlayerStateDefense;

			// A state counts as interrupted when an action was still current and the end was not
			// triggered by the controller consuming a new card.
			bool isInterrupted = !PlayerBattleStateController.IsCardConsuming && ( CurrentAction != null );
			bool defenseSucceed = ( defenseState != null ) && ( defenseState.IsDefenseSuccess || ( defenseState.RepeatCount > 0 ) );
			bool isContinuingDefense = ( defenseState != null ) && defenseState.IsDefenseRepeating;

			CurrentCard = null;
			IsRunning = false;

			if( CurrentAction != null )
			{
				CurrentAction.EndAction();
			}

			ClearCurrentAction();

			// GetNextState is asked before Reset, so an override still sees this run's values.
			PlayerBattleStateTypes nextState = GetNextState();

			Reset();

			if( IsPrimaryState == false )
			{
				PlayerBattleStateController.PlayerController.LayeredAnimationController.ClearAnimation( AnimationLayer.Secondary, true );
			}

			// A repeating defense keeps its card in use, so the end of that card is not reported
			// yet.
			if( ( card != null ) && ( isContinuingDefense == false ) )
			{
				PlayerBattleStateController.PlayerController.OnCardUseEnded( card, isInterrupted, defenseSucceed );
			}

			// Callers that pick the next state themselves pass false, so the controller does not
			// start a second transition.
			if( reportBack )
			{
				PlayerBattleStateController.OnStateEnded( this, nextState );
			}
		}

		public void SetIsHitting( bool value )
		{
			IsHitting = value;

			// Stopping hits also clears the last-hit flag, which keeps the assertion in
			// SetIsLastHitDone true.
			if( IsHitting == false )
			{
				SetIsLastHitDone( false );
			}
		}

		public void SetIsNextCardSelectionAllowed( bool value )
		{
			IsNextCardSelectionAllowed = value;
		}

		public void SetIsNextCardConsumptionAllowed( bool value )
		{
			IsNextCardConsumptionAllowed = value;

			// Allowing consumption also allows selection, but allowing selection never sets
			// consumption.
			if( value == true )
			{
				SetIsNextCardSelectionAllowed( true );
			}
		}

		public void SetIsLastHitDone( bool value )
		{
			Debug.Assert( ( IsHitting == true ) || ( value == false ), "Last hit should not happen if not attacking" );

			IsLastHitDone = value;
		}

		public override string ToString()
		{
			return StateType.ToString();
		}

		protected abstract void AddActions();

		protected virtual PlayerBattleStateTypes GetNextState()
		{
			return PlayerBattleStateTypes.Idle;
		}

		protected virtual void OnStarting()
		{}

		protected virtual void OnEnding()
		{}

		protected virtual void Reset()
		{
			SetIsHitting( false );
			IsNextCardSelectionAllowed = false;
			IsNextCardConsumptionAllowed = false;
		}

		protected void AddNextAction( PlayerBattleAction action )
		{
			Debug.Assert( initialized == false, "Adding actions after initialization is not allowed" );

			action.Init( this );
			actions.Add( actions.Count, action );
		}

		private void GoToNextValidAction()
		{
			bool foundAction = false;
			int tries = 0;

			// Skips actions whose ShouldPerformAction is false. Stepping past the last action
			// leaves CurrentAction null, which also ends the loop. The counter caps the loop: with
			// four actions, a fifth advance throws.
			while( foundAction == false )
			{
				GoToNextAction();

				foundAction = ( CurrentAction == null ) || CurrentAction.ShouldPerformAction();

				++tries;

				if( tries > actions.Count )
				{
					throw new Exception( "No valid action found, potentially causing infinity loop" );
				}
			}
		}

		private void GoToNextAction()
		{
			++currentActionIndex;

			if( currentActionIndex < actions.Count )
			{
				Debug.Assert( actions.ContainsKey( currentActionIndex ) );
				CurrentAction = actions[ currentActionIndex ];
			}
			else
			{
				ClearCurrentAction();
			}
		}

		private void ClearCurrentAction()
		{
			currentActionIndex = -1;
			CurrentAction = null;
		}
	}
}
