/*
 * Immutable pairing of a numeric state ID with a display name, with two reserved IDs: one for a
 * wildcard end of a transition and one for the placeholder state.
 */
namespace TaltaTix.GameState
{
    public class GameStateModel
    {
        public const int AnyState = int.MinValue;
        public const int InvalidState = int.MaxValue;
        /// <summary>
        /// GameStateManager holds this as its current state until Init enters a real state.
        /// </summary>
        public static readonly GameStateModel ZeroState = new GameStateModel(InvalidState, "ZeroState");

        public readonly int StateID;
        public readonly string StateName;

        public GameStateModel(int stateID, string stateName)
        {
            StateID = stateID;
            StateName = stateName;
        }

        public override string ToString()
        {
            return string.Format("{0}[{1}]", StateName, StateID);
        }
    }
}
