/*
 * Builds a chat request whose message is a roomAdd command naming the room to join.
 */
namespace TaltaTix.Hope.Clans.Requests
{
    using System;
    using TaltaTix.Backend;

    public class ChatJoinRoomRequest : ChatRequest
    {
        public ChatJoinRoomRequest(string roomID, Action<Response> response) : base(response)
        {
            message = $"roomAdd {roomID}";
        }
    }
}
