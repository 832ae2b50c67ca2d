/*
 * Requests a window of the global player leaderboard. It sends the player ID plus the initial and
 * last positions as strings, and the reply is read as GetGlobalLeaderboardResponse.
 */
using TaltaTix.Backend;
using Newtonsoft.Json;
using System;

namespace TaltaTix.Hope.Leaderboard
{
	public class GetGlobalLeaderboard : GameRequest 
	{
        public struct Params
        {
            public string PlayerId;
            public int InitialPosition;
            public int LastPosition;
        }

        public GetGlobalLeaderboard(Params args, Action<Response> response) : base(response)
        {
            AddParameter("player_id", args.PlayerId);
            // LeaderboardManager fills the window with positions 0 and 100.
            AddParameter("initial_position", args.InitialPosition.ToString());
            AddParameter("last_position", args.LastPosition.ToString());
        }

        public override Type ModelDataType
        {
            get
            {
                return typeof(GetGlobalLeaderboardResponse);
            }
        }

        public override string ActionName
        {
            get
            {
                return "get_global_leaderboard";
            }
        }
    }
}
