// Claims a completed achievement's reward: the reply holds the player's user record with the rewarded currencies.
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.AchievementsManagement.Requests
{
    /// <summary>
    /// ModelDataType names ClaimAchievementResult as the type of the reply's model data, which
    /// reaches the callback passed to the constructor.
    /// </summary>
    public class ClaimAchievementRequest : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string AchievementID;
        }

        public ClaimAchievementRequest(Params args, Action<Response> claimRequestCallback) : base(claimRequestCallback)
        {
            // Empty IDs are caught only by these asserts, in builds with assertions on. Without
            // them the request is still built and sent.
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");
            Debug.Assert(!string.IsNullOrEmpty(args.AchievementID), "AchievementID cannot be null or empty");

            // These are the server's parameter keys for the claim_achievement action.
            AddParameter("player_id", args.PlayerID);
            AddParameter("achievement_id", args.AchievementID);
        }

        public override Type ModelDataType => typeof(ClaimAchievementResult);
        public override string ActionName => "claim_achievement";
    }
}
