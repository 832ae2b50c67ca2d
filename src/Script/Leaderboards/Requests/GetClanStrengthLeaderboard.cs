/*
 * Builds clan leaderboard requests that send a rank window as the string parameters
 * "initial_position" and "last_position". The abstract base fills in only those parameters. Each
 * concrete request names the action the backend runs and the response type the reply is
 * deserialized into, as the clan strength request does here.
 */
using TaltaTix.Backend;
using System;

namespace TaltaTix.Hope.Leaderboard
{
    public abstract class BaseClanScoreLeaderboardRequest : GameRequest
    {
        public struct Params
        {
            public int InitialPosition;
            public int LastPosition;
        }

        public BaseClanScoreLeaderboardRequest(Params args, Action<Response> response) : base(response)
        {
            AddParameter("initial_position", args.InitialPosition.ToString());
            AddParameter("last_position", args.LastPosition.ToString());
        }

        /// <summary>
        /// The base reports no response type and an empty action, so each subclass overrides both.
        /// </summary>
        public override Type ModelDataType
        {
            get
            {
                return null;
            }
        }

        public override string ActionName
        {
            get
            {
                return string.Empty;
            }
        }
    }

    public class GetClanStrengthLeaderboardRequest : BaseClanScoreLeaderboardRequest
    {
        public GetClanStrengthLeaderboardRequest(Params args, Action<Response> response) : base(args, response)
        { }

        public override Type ModelDataType
        {
            get
            {
                return typeof(ClanStrengthLeaderboardResponse);
            }
        }

        public override string ActionName
        {
            get
            {
                return "get_clan_strength_leaderboard";
            }
        }
    }

}
