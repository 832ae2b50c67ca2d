/*
 * Event for a member leaving; its base OwnerID identifies the leaver, which ChatHistory compares
 * against join requests.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class LeftEvent : ChatEvent
    {
        public LeftEvent() { }

        public override Type EventType { get { return Type.Left; } }

        public const string ActionName = "LEAVE_CLAN";
    }
}
