/*
 * Event for EDIT_CLAN that carries a full ClanData snapshot under the clan key.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class EditEvent : ChatEvent
    {
        public EditEvent() { }

        public override Type EventType { get { return Type.Edit; } }

        [JsonProperty("clan")]
        public ClanData ClanData { get; private set; }

        public const string ActionName = "EDIT_CLAN";
    }
}
