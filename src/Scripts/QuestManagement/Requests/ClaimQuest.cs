/*
 * Backend request for claiming a quest, plus the model its reply is read into. The constructor
 * turns the Params into the "player_id" and "quest_db_id" parameters, and ActionName names the
 * server action. ModelDataType names ClaimQuestResponse as the reply's model type; that model
 * holds the updated user, the replacement quest and the loot box reward.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using Newtonsoft.Json;
using UnityEngine;

namespace TaltaTix.Hope.QuestManagement.Requests {
    public class ClaimQuest : GameRequest {
        public struct Params {
            public string PlayerID;
            public string QuestDBId;
        }

        public ClaimQuest (ClaimQuest.Params args, Action<Response> claimRequestCallback) : base(claimRequestCallback)
        {
            // Debug.Assert only reports a failure; the parameters are still added when an ID is
            // empty.
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");
            Debug.Assert(!string.IsNullOrEmpty(args.QuestDBId), "QuestDBId cannot be null or empty");

            AddParameter("player_id", args.PlayerID);
            AddParameter("quest_db_id", args.QuestDBId);
        }

        public override Type ModelDataType => typeof(ClaimQuestResponse);
        public override string ActionName => "claim_quest";
    }

    public class ClaimQuestResponse : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }

        [JsonProperty("new_quest")]
        public PlayerQuest NewQuest { get; private set; }

        [JsonProperty("loot_box")]
        public PlayerLootBox LootBoxReward { get; private set; }
    }
}
