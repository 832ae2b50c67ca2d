/*
 * Request that ends a player's server session, identified either by player ID or by a social media
 * key and ID. PlayerDataService retries GetUser after it succeeds.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.UserAuthentication;
using UnityEngine;

namespace TaltaTix.UserAuthentication
{
    public class ForceLogout : GameRequest
    {
        public ForceLogout(ForceLogout.Params args, Action<Response> response) : base(response)
        {
            Debug.Assert(!String.IsNullOrEmpty(args.PlayerId) || !String.IsNullOrEmpty(args.SocialMediaId),
                "PlayerId or SocialMediaId must be set!");

            // Only one identity is sent, and player_id takes priority. The social pair is sent,
            // with the key as the parameter name, only when SocialMediaKey is set.
            if (!String.IsNullOrEmpty(args.PlayerId))
            {
                this.AddParameter("player_id", args.PlayerId);
            }
            else if (!String.IsNullOrEmpty(args.SocialMediaKey))
            {
                this.AddParameter(args.SocialMediaKey, args.SocialMediaId);
            }
        }

        /// <summary>
        /// No model type, because the callers in PlayerDataService check only IsSuccess.
        /// </summary>
        public override Type ModelDataType => null;
        public override string ActionName => "force_logout";
        
        public struct Params
        {
            public string PlayerId;
            public string SocialMediaKey;
            public string SocialMediaId;
        }
    }
}
