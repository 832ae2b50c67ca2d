/*
 * Records cards sent from a donor to a requester, with both ids and names and a dictionary of
 * received cards keyed by string with integer values.
 */
namespace TaltaTix.Hope.Clans
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    public class DonationReceivedEvent : ChatEvent
    {
        public DonationReceivedEvent() { }

        public override Type EventType { get { return Type.DonationReceived; } }

        [JsonProperty("requester_id")]
        public string RequesterID { get; private set; }

        [JsonProperty("donor_id")]
        public string DonorID { get; private set; }

        [JsonProperty("requester_name")]
        public string RequesterName { get; private set; }

        [JsonProperty("donor_name")]
        public string DonorName { get; private set; }

        [JsonProperty("received_card")]
        public Dictionary<string, int> ReceivedCards { get; private set; }

        public const string ActionName = "SEND_CARD_DONATION";

        /// <summary>
        /// Overwrites any owner_id read from the payload, so IsSentByCurrentPlayer is true for the
        /// donor and false for the requester, and an Own-message filter in ChatHistory keys on the
        /// donor.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The donor owns this event; the requester is kept in RequesterID
            OwnerID = DonorID;
        }
    }
}
