/*
 * Builds the request that withdraws a friendly sparring request for the given player id. The base
 * default connection type applies, and replies parse as CancelFriendlySparringRequestResponse.
 */
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Requests
{
    public class CancelFriendlySparringRequest : GameRequest
    {
        public override Type ModelDataType { get { return typeof(CancelFriendlySparringRequestResponse); } }
        public override string ActionName { get { return "cancel_friendly_sparring_request"; } }

        public CancelFriendlySparringRequest(string playerID, Action<Response> response) : base(response)
        {
            Debug.Assert(!string.IsNullOrEmpty(playerID), "PlayerID cannot be null");

            AddParameter("player_id", playerID);
        }
    }
}
