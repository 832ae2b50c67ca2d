/*
 * Server event for a quest added to the player, together with the database ID of the quest it
 * replaces; Json.NET fills the read-only properties from the mapped field names, and EventType
 * lets handlers branch on the enum without type checks.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.QuestManagement.ServerEventResponseData
{
    public class NewQuestResponse : QuestEvent
    {
        public static string ActionName = "NEW_QUEST";

        [JsonProperty("quest_added")]
        public PlayerQuest NewQuest { get; private set; }

        [JsonProperty("quest_replaced")]
        public string QuestToReplaceDBId { get; private set; }

        public override Type EventType => Type.NewQuest;
    }

}
