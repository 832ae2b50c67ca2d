/*
 * Requests the player's standing among friends. It sends the player ID, the friend ID list and the
 * player's Facebook ID, goes over the GameServer connection type, and is answered with
 * GetFriendLeaderboardResponse.
 */
using TaltaTix.Backend;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TaltaTix.Hope.Leaderboard
{
	public class GetFriendLeaderboard : GameRequest 
	{
        public struct Params
        {
            public string PlayerID;
            public string FacebookID;
            /// <summary>
            /// Any enumerable works; LeaderboardManager passes a HashSet, so each ID appears once.
            /// </summary>
            public IEnumerable<string> FriendsIDs;
        }

        public GetFriendLeaderboard(Params args, Action<Response> response) : base(response)
        {
            AddParameter("player_id", args.PlayerID);
            AddParameter("friend_ids", args.FriendsIDs);
            AddParameter("facebook_id", args.FacebookID);
        }

        public override Type ModelDataType
        {
            get
            {
                return typeof(GetFriendLeaderboardResponse);
            }
        }

        public override ConnectionType ConnectionType
        {
            get
            {
                return ConnectionType.GameServer;
            }
        }

        public override string ActionName
        {
            get
            {
                return "get_friend_leaderboard";
            }
        }
    }
}
