/*
 * Sends a player id and an array of clan ids under mark_decline_seen. The class sits in the global
 * namespace, uses the base connection type and declares no reply model.
 */
using System;
using TaltaTix.Backend;
using UnityEngine;

public class MarkDeclinedSeenRequest : GameRequest
{
    public override string ActionName { get { return "mark_decline_seen"; } }
    public override Type ModelDataType { get { return null; } }
    
    public MarkDeclinedSeenRequest(Params param, Action<Response> response) : base(response)
    {
        Debug.Assert(!string.IsNullOrEmpty(param.PlayerID), "PlayerID cannot be null or empty");
        Debug.Assert(param.ClanIDs != null, "ClanID cannot be null");

        AddParameter("player_id", param.PlayerID);
        // The array is passed to AddParameter as it is, not joined into a string.
        AddParameter("clan_ids", param.ClanIDs);
    }

    public struct Params
    {
        public string PlayerID;
        public string[] ClanIDs;
    }
}
