/*
 * Reuses OnlineEvent's clan_member payload, hides its ActionName with PLAYER_OFFLINE and reports
 * type Offline instead.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;

    public class OfflineEvent : OnlineEvent
    {
        public OfflineEvent() { }

        public override Type EventType { get { return Type.Offline; } }

        public new const string ActionName = "PLAYER_OFFLINE";
    }
}
