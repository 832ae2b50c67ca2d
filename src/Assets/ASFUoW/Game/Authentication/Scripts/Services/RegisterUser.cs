/*
 * Abstract base for the registration requests that games build in their handlers. It fixes the
 * action name and the game server connection, and subclasses supply the rest.
 */
using System;
using TaltaTix.Backend;

namespace TaltaTix.UserAuthentication
{
    public abstract class RegisterUser : GameRequest
    {
        public RegisterUser(Action<Response> response) : base(response)
        {
            
        }

        public override string ActionName => "register_user";
        public override ConnectionType ConnectionType => ConnectionType.GameServer;
    }
}
