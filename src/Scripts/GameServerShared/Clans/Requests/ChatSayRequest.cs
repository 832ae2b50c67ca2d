/*
 * Sends a player's chat line to a room. The constructor packs the text, sender ID, name, role and
 * server time into a SayEvent. Serialize then renders it as a say command followed by that event's
 * JSON.
 */
namespace TaltaTix.Hope.Clans.Requests
{
    using Newtonsoft.Json;
    using System;
    using TaltaTix.Backend;
    using UnityEngine;

    public class ChatSayRequest : ChatRequest
    {
        private readonly string roomID;
        private readonly SayEvent messageData;
        
        public ChatSayRequest(string roomID, string userMessage, ClanMember member, Action<Response> response) : base(response)
        {
            // These checks run only where Unity assertions are enabled, so empty values can still
            // get through.
            Debug.Assert(!string.IsNullOrEmpty(roomID), "RoomID must be set!");
            Debug.Assert(!string.IsNullOrEmpty(userMessage), "UserMessage is null!");
            
            // The sender ID comes from the current player, but the name and role come from the
            // member passed in.
            messageData = new SayEvent()
            {
                UserMessage = userMessage,
                OwnerID = PlayerManagement.CurrentPlayer.Data.User.PlayerId,
                OwnerName = member.Data.PlayerName,
                Timestamp = BackendService.Instance.ServerTime,
                Role = member.Data.Role,
            };
            
            this.roomID = roomID;
        }

        public override string Serialize(Connection connectionConfig)
        {
            // For example, room "r1" yields "say r1 {...}", with the JSON of the event after the
            // room ID.
            return $"say {roomID} {JsonConvert.SerializeObject(messageData)}";
        }
    }
}
