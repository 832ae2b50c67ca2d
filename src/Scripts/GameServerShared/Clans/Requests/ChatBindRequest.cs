/*
 * Builds a chat request whose message is a paramAdd command carrying the player ID as uuid.
 */
namespace TaltaTix.Hope.Clans.Requests
{
    using System;
    using TaltaTix.Backend;

    public class ChatBindRequest : ChatRequest
    {
        public ChatBindRequest(string playerID, Action<Response> response) : base(response)
        {
            message = $"paramAdd uuid={playerID}";
        }
    }
}
