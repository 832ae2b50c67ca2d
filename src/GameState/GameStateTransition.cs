/*
 * Describes a directed move between two state IDs. It is keyed by a tuple subclass, so equal ID
 * pairs compare and hash as equal in dictionaries. An optional guard decides, when the move is
 * attempted, whether it is allowed.
 */
using System;

namespace TaltaTix.GameState
{
    /// <summary>
    /// Inherits Tuple's value equality and hashing, so GameStateManager can build a fresh key for
    /// each lookup and still find the stored entry.
    /// </summary>
    public class GameStateTransitionKey : Tuple<int, int>
    {
        public GameStateTransitionKey(int fromStateID, int toStateID) : base(fromStateID, toStateID)
        {
        }

        public int FromStateID
        {
            get
            {
                return Item1;
            }
        }

        public int ToStateID
        {
            get
            {
                return Item2;
            }
        }
    }

    public class GameStateTransition
    {
        public readonly GameStateTransitionKey Key;
        private Func<bool> validationFunction;
        /// <summary>
        /// Its guard returns false, so IsValid is always false; GameStateManager returns it when no
        /// registered transition applies.
        /// </summary>
        public static readonly GameStateTransition ZeroTransition = new GameStateTransition(GameStateModel.InvalidState, GameStateModel.InvalidState, () => false);

        public GameStateTransition(int fromState, int toState, Func<bool> validationFunction = null)
        {
            Key = new GameStateTransitionKey(fromState, toState);
            this.validationFunction = validationFunction;
        }

        public int FromStateID
        {
            get
            {
                return Key.FromStateID;
            }
        }

        public int ToStateID
        {
            get
            {
                return Key.ToStateID;
            }
        }

        public bool IsValid()
        {
            // A transition built without a guard is always allowed.
            return validationFunction == null || validationFunction();
        }

        public override string ToString()
        {
            return string.Format("<GameStateTransition> {0} > {1}", FromStateID, ToStateID);
        }
    }
}
