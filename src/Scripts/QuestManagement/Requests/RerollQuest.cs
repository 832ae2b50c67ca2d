/*
 * Backend request that rerolls one quest: the constructor asserts that both IDs are non-empty and
 * adds them as "player_id" and "quest_db_id" for the "reroll_quest" action. The reply is read as
 * RerollQuestResponse, which holds the replacement quest and the updated user.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using Newtonsoft.Json;
using UnityEngine;

namespace TaltaTix.Hope.QuestManagement.Requests
{
    public class RerollQuest : GameRequest
    {
        public RerollQuest(Params args, Action<Response> rerollResponse) : base(rerollResponse)
        {
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");
            Debug.Assert(!string.IsNullOrEmpty(args.QuestDBId), "QuestDBId cannot be null or empty");

            AddParameter("player_id", args.PlayerID);
            AddParameter("quest_db_id", args.QuestDBId);
        }

        public struct Params
        {
            public string PlayerID;
            public string QuestDBId;
        }

        public override Type ModelDataType => typeof(RerollQuestResponse);
        public override string ActionName => "reroll_quest";
    }
    
    public class RerollQuestResponse : ResponseData
    {
        [JsonProperty("new_quest")]
        public PlayerQuest NewQuest { get; private set; }

        [JsonProperty("user")]
        public HopeUser User { get; private set; }
    }
}
