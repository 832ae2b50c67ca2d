/*
 * Role change of one member by another, always reported as type Promoted whatever the direction;
 * the requester becomes OwnerID after deserialization, and IsPromotion gives the direction.
 */
namespace TaltaTix.Hope.Clans
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    public class ChangedMemberRoleEvent : ChatEvent
    {
        public ChangedMemberRoleEvent() { }

        public override Type EventType { get { return Type.Promoted; } }

        [JsonProperty("new_role")]
        public Role Role { get; private set; }

        [JsonProperty("old_role")]
        public Role OldRole { get; set; }

        [JsonProperty("requester_player_id")]
        public string Manager { get; private set; }

        [JsonProperty("requester_name")]
        public string ManagerName { get; private set; }

        [JsonProperty("role_changed_player_id")]
        public string ChangedPlayerID { get; private set; }

        [JsonProperty("role_changed_name")]
        public string ChangedPlayerName { get; set; }

        public const string ActionName = "CHANGE_MEMBER_ROLE";

        /// <summary>
        /// Compares the underlying enum values: a new Role numerically below OldRole counts as a
        /// promotion, so an unchanged or numerically higher role returns false.
        /// </summary>
        public bool IsPromotion()
        {
            return Role < OldRole;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            OwnerID = Manager;
        }
    }
}
