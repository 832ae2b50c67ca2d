/*
 * Backend request that marks a set of quests as seen in one call, sending the player ID and the
 * quest ID collection under "mark_quest_seen". ModelDataType is null, so no reply model is
 * declared and callers get only the success flag.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.QuestManagement.Requests
{
    public class MarkAllQuestAsSeen : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public IEnumerable<string> QuestIDs;
        }

        public MarkAllQuestAsSeen(Params param, Action<Response> responseCallback)
            : base(responseCallback)
        {
            // Unlike the other quest requests, these checks test only for null, so an empty ID
            // list or an empty player ID gets through.
            Debug.Assert(param.QuestIDs != null, "QuestIDs is not defined");
            Debug.Assert(param.PlayerID != null, "PlayerID is not defined");
            AddParameter("player_id", param.PlayerID);
            AddParameter("quest_ids", (System.Collections.IEnumerable)param.QuestIDs);
        }

        public override Type ModelDataType => null;
        public override string ActionName => "mark_quest_seen";
    }
}
