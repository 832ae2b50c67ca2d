/*
 * Event for CLAIM_CARD_DONATION, typed CardClaim, with no fields beyond those ChatEvent
 * deserializes.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class DonationClaimEvent : ChatEvent
    {
        public DonationClaimEvent() { }

        public override Type EventType { get { return Type.CardClaim; } }

        public const string ActionName = "CLAIM_CARD_DONATION";
    }
}
