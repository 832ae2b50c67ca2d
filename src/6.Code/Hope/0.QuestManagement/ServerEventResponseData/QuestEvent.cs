/*
 * Defines the base type for quest events pushed by the server, plus three concrete forms. Each
 * subclass pairs a static ActionName string, which identifies the server action, with an EventType
 * override, so consumers can branch on the enum after deserialization. Payload properties have
 * private setters and are filled by Json.NET from the mapped JSON names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.QuestManagement.ServerEventResponseData
{

    public abstract class QuestEvent : ResponseData
    {
        /// <summary>
        /// Each value matches the EventType of one subclass.
        /// </summary>
        public enum Type
        {
            NewQuest,
            CompletedQuest,
            QuestProgression,
            TutorialFinishedQuests
        }

        public abstract Type EventType { get; }
    }

    public class QuestProgressionResponse : QuestEvent
    {
        public static string ActionName = "QUEST_PROGRESSION";

        /// <summary>
        /// Keyed by a quest identifier string, with an integer progress value for each key.
        /// </summary>
        [JsonProperty("quest_progress")]
        public Dictionary<string,int> QuestsInProgress { get; private set;}

        public override Type EventType => Type.QuestProgression;
    }

    public class QuestCompleteResponse : QuestEvent
    {
        public static string ActionName = "COMPLETED_QUEST";

        [JsonProperty("completed_quest")]
        public string CompletedQuestDBID { get; private set;}

        public override Type EventType => Type.CompletedQuest;
    }

    public class TutorialFinishedQuestsResponse : QuestEvent
    {
        public static string ActionName = "TUTORIAL_FINISHED_QUESTS";

        [JsonProperty("quests")]
        public PlayerQuest[] NewQuests { get; private set; }

        public override Type EventType => Type.TutorialFinishedQuests;
    }
}
