/*
 * Builds the backend call that donates cards to a clan member's open request. It returns the
 * updated donor profile, the donated card and the clan records of both members.
 */
using System;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Clans.Donation.Requests
{
    public class SendCardDonation : GameRequest
    {
        public struct Params
        {
            public string RequesterPlayerID;
            public string DonatorPlayerID;
            public int DonateAmount;
        }

        public SendCardDonation(SendCardDonation.Params args, Action<Response> sendCardDonationCallback)
            : base(sendCardDonationCallback)
        {
            Debug.Assert(!String.IsNullOrEmpty(args.RequesterPlayerID),
                "RequestPlayerID cannot be null or empty");
            Debug.Assert(!String.IsNullOrEmpty(args.DonatorPlayerID),
                "DonatorPalyer cannot be null or empty");
            // Amounts below 1 trip the assertion but are still sent.
            Debug.Assert(args.DonateAmount > 0,
                "DonateAmount should not be 0");
            AddParameter("requester_id", args.RequesterPlayerID);
            // The donor ID comes from the PlayerManager singleton and the clan ID from the current
            // player's clan member data, both read when the request is constructed.
            AddParameter("donor_id", Singleton<PlayerManagement.PlayerManager>.Instance.CurrentPlayer.Profile.PlayerId);
            AddParameter("clan_id", Singleton<ClanSystem>.Instance.PlayerClan.GetCurrentPlayerClanMember().Data.ClanID);
            // The amount is sent as its decimal string form, so 3 becomes "3".
            AddParameter("card_amount", args.DonateAmount.ToString());
        }

        public override Type ModelDataType
        {
            get { return typeof(SendCardDonationResponse); }
        }

        public override string ActionName
        {
            get { return "send_card_donation"; }
        }
    }

    public class SendCardDonationResponse : ResponseData
    {
        /// <summary>
        /// On success each field replaces local state: the user profile, the donated card in the
        /// player's collection, and the donor's and requester's member data.
        /// </summary>
        [JsonProperty("user")] public HopeUser User { get; private set; }
        [JsonProperty("donated_card")] public PlayerCard DonatedCard { get; private set; }
        [JsonProperty("donor_clan_member")] public ClanMemberData DonorClanMemberData { get; private set; }
        [JsonProperty("requester_clan_member")] public ClanMemberData RequesterClanMemberData { get; private set; }
    }
}
