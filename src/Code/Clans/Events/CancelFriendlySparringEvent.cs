/*
 * Event for CANCEL_FRIENDLY_SPARRING_REQUEST with no payload of its own beyond the base ChatEvent
 * fields.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class CancelFriendlySparringEvent : ChatEvent
    {
        public CancelFriendlySparringEvent() { }

        public override Type EventType { get { return Type.CancelFriendlyMatch; } }

        public const string ActionName = "CANCEL_FRIENDLY_SPARRING_REQUEST";
    }
}
