/*
 * Finite state machine over game states. Init registers states and transitions and then enters the
 * initial state. Each later GoToState looks up the transition from the current state, checks its
 * guard and, if allowed, replaces the current state and raises StateChanged. Until Init finishes,
 * the current state is the ZeroState placeholder and guards are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Utilities;

namespace TaltaTix.GameState
{
    public class GameStateManager : Singleton<GameStateManager>
    {
        public delegate void StateChangedHandler(GameStateModel oldState, GameStateModel newState, GameStateTransition transition);
        /// <summary>
        /// Raised after CurrentState is updated, so handlers already see the new state through the
        /// property.
        /// </summary>
        public event StateChangedHandler StateChanged;

        public GameStateManager() : base()
        {
            CurrentState = GameStateModel.ZeroState;
        }

        public int CurrentStateID
        {
            get
            {
                Debug.Assert(CurrentState != null, "Empty state is invalid");
                return CurrentState.StateID;
            }
        }

        public bool IsInitialized { get; private set; }

        public GameStateModel CurrentState { get; private set; }

        Dictionary<int, GameStateModel> states;
        Dictionary<GameStateTransitionKey, GameStateTransition> transitions;

        public void Init(IEnumerable<GameStateModel> states, IEnumerable<GameStateTransition> transitions, int initialStateID)
        {
            Debug.Assert(!IsInitialized, "Re-initialization not allowed");
            Debug.Assert(states != null, "Missing states");
            Debug.Assert(transitions != null, "Missing transitions");

            // The order matters: the dictionaries must exist before GoToState runs, and
            // IsInitialized is set only afterwards so that entering the initial state skips
            // transition guards.
            InitStates(states);
            InitTransitions(transitions);
            GoToState(initialStateID);
            IsInitialized = true;
        }

        public void GoToState(int stateID)
        {
            Debug.Assert(IsInitialized || CurrentState == GameStateModel.ZeroState, "GameStateManager not initialized");
            Debug.Assert(states.ContainsKey(stateID), "Invalid state: " + stateID);

            GoToState(states[stateID]);
        }

        private void InitStates(IEnumerable<GameStateModel> states)
        {
            this.states = new Dictionary<int, GameStateModel>();

            foreach (var state in states)
            {
                // A duplicate state ID makes Dictionary.Add throw, and Init stops partway through.
                this.states.Add(state.StateID, state);
            }
        }

        private void InitTransitions(IEnumerable<GameStateTransition> transitions)
        {
            this.transitions = new Dictionary<GameStateTransitionKey, GameStateTransition>();

            foreach (var transition in transitions)
            {
                // A duplicate from/to pair throws here in the same way.
                this.transitions.Add(transition.Key, transition);
            }
        }

        private void GoToState(GameStateModel state)
        {
            Debug.Assert(state != GameStateModel.ZeroState, "Assigning zero state not allowed");
            Debug.Assert(state != null, "Invalid target state");

            var transition = GetTransitionFromCurrentState(state);
            // Before Init finishes, every move is allowed; after that the guard decides, and
            // ZeroTransition always fails.
            var isValidTransition = !IsInitialized || transition.IsValid();
            // Debug.Assert only logs, and that log is an Assert that ErrorTrackerManager forwards;
            // the if below is what actually blocks the change.
            Debug.Assert(isValidTransition, string.Format("Invalid transition: {0} > {1}", CurrentState, state));

            if (isValidTransition)
            {
                SetState(state, transition);
            }
        }

        private void SetState(GameStateModel newState, GameStateTransition transition)
        {
            var oldState = CurrentState;
            CurrentState = newState;

            if (StateChanged != null)
            {
                StateChanged(oldState, CurrentState, transition);
            }
        }

        private GameStateTransition GetTransitionFromCurrentState(GameStateModel toState)
        {
            // Leaving the placeholder, or re-entering the current state, returns ZeroTransition,
            // so after Init a move to the same state is refused.
            if (CurrentState == GameStateModel.ZeroState || CurrentState == toState)
            {
                Debug.Assert(CurrentState != GameStateModel.ZeroState || !IsInitialized, "CurrentState is ZeroState after initialized");
                return GameStateTransition.ZeroTransition;
            }

            GameStateTransition transition = null;

            // The lookup tries the exact pair first, then a wildcard from-side, then a wildcard
            // to-side. Example: moving from state 2 to state 5 tries (2,5), then (AnyState,5),
            // then (2,AnyState); if none is registered, the move is refused.
            var transitionKey = new GameStateTransitionKey(CurrentStateID, toState.StateID);
            var found = transitions.TryGetValue(transitionKey, out transition);

            if (!found)
            {
                transitionKey = new GameStateTransitionKey(GameStateModel.AnyState, toState.StateID);
                found = transitions.TryGetValue(transitionKey, out transition);

                if (!found)
                {
                    transitionKey = new GameStateTransitionKey(CurrentStateID, GameStateModel.AnyState);
                    found = transitions.TryGetValue(transitionKey, out transition);

                    if (!found)
                    {
                        transition = GameStateTransition.ZeroTransition;
                    }
                }
            }

            return transition;
        }
    }
}
