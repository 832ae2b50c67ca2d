/*
 * Builds the register-user request for this game. The region is mandatory and always sent, an
 * optional social ID is sent under the facebook_id parameter, and the reply is read as PlayerData.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    public class HopeRegisterUser : RegisterUser
    {
        public struct Params
        {
            public string Region;
            public string SocialID;
        }

        public HopeRegisterUser(Params args, Action<Response> response)
            : base(response)
        {
            Debug.Assert(!string.IsNullOrEmpty(args.Region), "Region must be set!");
            AddParameter("region", args.Region);

            // A null or empty social ID leaves the parameter out entirely instead of sending an
            // empty value.
            if (!string.IsNullOrEmpty(args.SocialID))
            {
                AddParameter("facebook_id", args.SocialID);
            }
        }

        public override Type ModelDataType
        {
            get
            {
                return typeof(PlayerData);
            }
        }
    }
}
