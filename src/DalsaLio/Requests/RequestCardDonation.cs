/*
 * Builds the backend call that opens a card donation request for a player in a clan, and reads
 * back the requester's updated clan member record.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Donation.Requests
{
    public class RequestCardDonation : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string ClanID;
            public string GameDataCardID;
        }

        public RequestCardDonation(RequestCardDonation.Params args, Action<Response> requestCardDonationCallback)
            : base(requestCardDonationCallback)
        {
            Debug.Assert(!String.IsNullOrEmpty(args.PlayerID),
                "PlayerID cannot be null or empty");
            Debug.Assert(!String.IsNullOrEmpty(args.ClanID),
                "ClanID cannot be null or empty");
            // All three IDs must be non-empty; these assertions log but do not block, so the
            // parameters below are added either way.
            Debug.Assert(!String.IsNullOrEmpty(args.GameDataCardID),
                "GameDataCardID cannot be null or empty");

            AddParameter("player_id", args.PlayerID);
            AddParameter("clan_id", args.ClanID);
            // The card's game data ID is sent under the card_code key.
            AddParameter("card_code", args.GameDataCardID);
        }

        public override Type ModelDataType
        {
            get { return typeof(RequestCardDonationResponse); }
        }

        public override string ActionName
        {
            get { return "request_card_donation"; }
        }
    }

    public class RequestCardDonationResponse : ResponseData
    {
        /// <summary>
        /// The whole member record comes back so the caller can replace its local copy, including
        /// the donation request whose amount gets logged.
        /// </summary>
        [JsonProperty("clan_member")]
        public ClanMemberData RequesterClanMemberData { get; private set; }
    }
}
