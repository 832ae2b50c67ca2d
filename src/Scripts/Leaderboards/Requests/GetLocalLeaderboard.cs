/*
 * Requests a region's player leaderboard. Like the global request, it sends the player ID and a
 * position window, and it adds a region string; the reply is read as GetLocalLeaderboardResponse.
 */
using TaltaTix.Backend;
using Newtonsoft.Json;
using System;

namespace TaltaTix.Hope.Leaderboard
{
	public class GetLocalLeaderboard : GameRequest 
	{
        public struct Params
        {
            public string PlayerId;
            public int InitialPosition;
            public int LastPosition;
            public string Region;
        }

        public GetLocalLeaderboard(Params args, Action<Response> response) : base(response)
        {
            AddParameter("player_id", args.PlayerId);
            AddParameter("initial_position", args.InitialPosition.ToString());
            AddParameter("last_position", args.LastPosition.ToString());
            // LeaderboardManager takes the region from the current player's profile.
            AddParameter("region", args.Region);
        }

        public override Type ModelDataType
        {
            get
            {
                return typeof(GetLocalLeaderboardResponse);
            }
        }

        public override string ActionName
        {
            get
            {
                return "get_local_leaderboard";
            }
        }
    }
}
