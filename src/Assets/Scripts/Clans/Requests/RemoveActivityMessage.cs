/*
 * Asks the game server to remove one message from a clan's activity feed, identified by clan id
 * and message id. ModelDataType is null, so no reply body is modelled.
 */
using System;
using TaltaTix.Backend;

namespace TaltaTix.Hope.Clans.Requests
{
    public class RemoveActivityMessage : GameRequest
    {
        public override string ActionName { get { return "remove_activity_message"; } }
        public override ConnectionType ConnectionType { get { return ConnectionType.GameServer; } }
        public override Type ModelDataType { get { return null; } }

        public RemoveActivityMessage(string clanID, string messageID, Action<Response> response) : base(response)
        {
            AddParameter("clan_id", clanID);
            AddParameter("message_id", messageID);
        }
    }
}
