/*
 * Requests a player's current clan from the game server and turns the raw reply into ready-to-use
 * objects. Newtonsoft first fills Clan and the private activities, messages and sparring fields,
 * and each nested ClanMessage's OnDeserialized hook picks its ChatEvent subtype as that message
 * finishes. The response's own hook then builds a ChatHistory from those arrays and the clan. When
 * a sparring request is present, it also builds a FriendlyMatchEvent whose owner name is looked up
 * among the clan's members.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.Serialization;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Requests
{
    public class GetPlayerClan : GameRequest
    {
        public override string ActionName { get { return "get_player_clan"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return typeof(GetPlayerClanResponse); } }

        public GetPlayerClan(string playerID, Action<Response> response) : base(response)
        {
            Debug.Assert(!string.IsNullOrEmpty(playerID), "PlayerID is required!");
            AddParameter("player_id", playerID);
        }
    }

    public class GetPlayerClanResponse : ResponseData
    {
        [JsonProperty("activities")]
        ClanMessage[] activities;

        [JsonProperty("messages")]
        ClanMessage[] messages;

        [JsonProperty("friendly_sparring_request")]
        FriendlySparringRequest friendlySparringRequest = null;

        public GetPlayerClanResponse() { }

        [JsonProperty("clan")]
        public ClanData Clan { get; private set; }

        public ChatHistory History { get; private set; }
        public FriendlyMatchEvent FriendlyMatchEvent { get; private set; }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // This runs after all fields are set, but either array can still be null if its key
            // was missing from the reply.
            History = new ChatHistory(activities, messages, Clan);

            if(friendlySparringRequest != null)
            {
                FriendlyMatchEvent = new FriendlyMatchEvent()
                {
                    OwnerID = friendlySparringRequest.OwnerID,
                    OwnerName = GetPlayerName(friendlySparringRequest.OwnerID),
                    RemainingTime = friendlySparringRequest.RemainingTime
                };
            }
        }

        /// <summary>
        /// Linear search of Clan.MembersData that returns the first matching name, or an empty
        /// string when no member has the id. It requires Clan and MembersData to be set.
        /// </summary>
        string GetPlayerName(string playerID)
        {
            string playerName = string.Empty;
            foreach (ClanMemberData memberData in Clan.MembersData)
            {
                if (memberData.PlayerID == playerID)
                {
                    playerName = memberData.PlayerName;
                    break;
                }
            }
            return playerName;
        }
    }

    public class ClanMessage
    {
        [JsonProperty("message_content")]
        string messageContent;

        public ClanMessage() { }

        public ChatEvent ChatEvent { get; private set; }

        [JsonProperty("message_id")]
        public string MessageID { get; private set; }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Tries each EventActionMap entry in order and deserializes into the first type whose
            // key follows "action":" in the raw text, with no space allowed after the colon.
            // Because Contains only tests the start of the value, key "join" would also match
            // "action":"join_request", so map order decides which type wins.
            foreach (var eventKeyType in ChatEvent.EventActionMap)
            {
                if (messageContent.Contains("\"action\":\"" + eventKeyType.Key))
                {
                    ChatEvent = JsonConvert.DeserializeObject(messageContent, eventKeyType.Value) as ChatEvent;
                    break;
                }
            }
            // If no key matched, ChatEvent stays null; the assert only logs.
            Debug.Assert(ChatEvent != null, "Invalid chat event: " + messageContent);
        }
    }

    public class FriendlySparringRequest
    {
        public FriendlySparringRequest()
        {
        }

        [JsonProperty("owner_id")]
        public string OwnerID { get; private set; }

        [JsonProperty("request_remaining_time")]
        public int RemainingTime { get; private set; }
    }
}
