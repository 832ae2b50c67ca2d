/*
 * Builds the backend call that claims the current player's card donation, sending the player and
 * clan IDs, and reads the claimed card from the response.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Donation.Requests
{
    /// <summary>
    /// Claims Desired Donation
    /// </summary>
    public class ClaimDonation : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string ClanID;
        }

        public ClaimDonation(ClaimDonation.Params args, Action<Response> claimDonationCallback)
            : base(claimDonationCallback)
        {
            // Both IDs are checked only by Unity debug assertions, which log without stopping, so
            // the parameters below are added either way.
            Debug.Assert(!String.IsNullOrEmpty(args.PlayerID),
                "PlayerID cannot be null or empty");
            Debug.Assert(!String.IsNullOrEmpty(args.ClanID),
                "ClanId cannot be null or empty");

            AddParameter("player_id", args.PlayerID);
            AddParameter("clan_id", args.ClanID);
        }

        public override Type ModelDataType {
            get {
                return typeof(ClaimDonationResponse);
            }
        } 

        public override string ActionName {
            get {
                return "claim_card_donation";
            }
        }
    }

    public class ClaimDonationResponse : ResponseData
    {
        /// <summary>
        /// The server's received_card field maps to ClaimedCard, which the claim flow merges into
        /// the player's card data.
        /// </summary>
        [JsonProperty("received_card")]
        public PlayerCard ClaimedCard { get; private set; }
    }
}
