/*
 * Result of a friendly sparring match seen from the owner's side: MatchResult is compared from the
 * owner's point of view to choose the winner and loser names.
 */
namespace TaltaTix.Hope.Clans
{
    using Hope.Battle;
    using Newtonsoft.Json;

    public class FriendlySparringResultEvent : ChatEvent
    {
        public FriendlySparringResultEvent() { }

        public override Type EventType { get { return Type.FriendlyMatchResult; } }

        [JsonProperty("opponent_id")]
        public string OpponentID { get; private set; }

        [JsonProperty("opponent_name")]
        public string OpponentName { get; private set; }

        [JsonProperty("match_res")]
        public BattleWinState MatchResult { get; private set; }

        public const string ActionName = "FRIENDLY_SPARRING_RESULT";

        public bool IsMatchDraw()
        {
            return MatchResult == BattleWinState.Draw;
        }

        /// <summary>
        /// Returns OwnerName only for Win; Lose and Draw both yield OpponentName.
        /// </summary>
        public string GetWinnerName()
        {
            if (MatchResult == BattleWinState.Win)
                return OwnerName;

            return OpponentName;
        }

        /// <summary>
        /// Returns OwnerName only for Lose; Win and Draw both yield OpponentName, so IsMatchDraw
        /// must be checked first wherever a draw has to be told apart.
        /// </summary>
        public string GetLoserName()
        {
            if (MatchResult == BattleWinState.Lose)
                return OwnerName;

            return OpponentName;
        }
    }
}
