/*
 * Fetches a player by saved ID or by social identity, deserializing into the model type taken from
 * the caller's container.
 */
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.UserAuthentication
{
    public class GetUser : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string SocialMediaKey;
            public string SociaMediaID;
        }

        private Type modelType;
        
        public GetUser(Type ModelType, Params args, Action<Response> response) : base(response)
        {
            Debug.Assert(!String.IsNullOrEmpty(args.PlayerID) || !String.IsNullOrEmpty(args.SociaMediaID), "PlayerID or SocialMediaID must be set!");
            this.modelType = ModelType;

            // Unlike ForceLogout, this adds both identities when both are set. The social pair
            // uses SocialMediaKey as the parameter name and SociaMediaID as the value. With an
            // empty key, the social ID is not sent.
            if (!String.IsNullOrEmpty(args.PlayerID))
            {
                this.AddParameter("player_id", args.PlayerID);
            }
            if (!String.IsNullOrEmpty(args.SocialMediaKey))
            {
                this.AddParameter(args.SocialMediaKey, args.SociaMediaID);
            }
        }
        
        public override Type ModelDataType => this.modelType;
        public override string ActionName => "get_user";
        public override ConnectionType ConnectionType => ConnectionType.GameServer;
    }
}
