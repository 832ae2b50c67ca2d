/*
 * Builds the request that accepts a friendly sparring request, sending the player id and the
 * preset number as text. Replies are parsed as AcceptFriendlySparringRequestResponse, and the base
 * class's default connection type applies.
 */
using TrueSync;
using System;
using UnityEngine;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class AcceptFriendlySparringRequest : GameRequest
    {
        public override Type ModelDataType { get { return typeof(AcceptFriendlySparringRequestResponse); } }
        public override string ActionName { get { return "accept_friendly_sparring_request"; } }

        public AcceptFriendlySparringRequest(Params args, Action<Response> response) : base(response)
        {
            // Debug.Assert only logs and does not stop construction, so an empty id is still
            // added.
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");

            AddParameter("player_id", args.PlayerID);
            AddParameter("preset_id", args.PresetID.ToString());
        }

        public struct Params
        {
            public string PlayerID;
            public int PresetID;
        }
    }
}
