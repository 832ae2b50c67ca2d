/*
 * Backend request that fast-forwards a quest, built like the other quest requests: both IDs become
 * the "player_id" and "quest_db_id" parameters of the "fast_forward_quest" action. Its reply model
 * differs in holding an array of new quests under "new_quests", alongside the updated user.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using Newtonsoft.Json;
using UnityEngine;

namespace TaltaTix.Hope.QuestManagement.Requests
{
    public class FastForwardQuest : GameRequest
    {
        public FastForwardQuest(Params args, Action<Response> fastForwardResponse) : base(fastForwardResponse)
        {
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");
            Debug.Assert(!string.IsNullOrEmpty(args.QuestDBId), "QuestDBID cannot be null or empty");

            AddParameter("player_id", args.PlayerID);
            AddParameter("quest_db_id", args.QuestDBId);
        }

        public struct Params
        {
            public string PlayerID;
            public string QuestDBId;
        }

        public override Type ModelDataType => typeof(FastForwardQuestResponse);
        public override string ActionName => "fast_forward_quest";
    }

    public class FastForwardQuestResponse : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }

        /// <summary>
        /// An array mapped from the plural JSON field, even though the property name is singular.
        /// </summary>
        [JsonProperty("new_quests")]
        public PlayerQuest[] NewQuest { get; private set; }
    }
}
