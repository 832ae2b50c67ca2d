/*
 * Event for CHANGE_NAME_EVENT carrying the new name from player_new_name alongside the base owner
 * fields.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class ChangedNameEvent : ChatEvent
    {
        public ChangedNameEvent() { }

        public override Type EventType { get { return Type.ChangedName; } }

        [JsonProperty("player_new_name")]
        public string NewName { get; private set; }

        public const string ActionName = "CHANGE_NAME_EVENT";
    }
}
