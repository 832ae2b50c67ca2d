/*
 * Request for card donations holding a card code and a long amount; ownership comes only from the
 * base owner_id.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class DonationRequestEvent : ChatEvent
    {
        public DonationRequestEvent() { }

        public override Type EventType { get { return Type.DonationRequest; } }

        [JsonProperty("amount")]
        public long Amount { get; private set; }

        [JsonProperty("card_code")]
        public string CardID { get; private set; }

        public const string ActionName = "REQUEST_CARD_DONATION";
    }
}
