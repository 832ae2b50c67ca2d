/*
 * Backend request that marks cards as seen. It asserts a player ID is set, sends it as player_id
 * with the card data IDs as card_codes to the game server's mark_card_seen action, and has the
 * reply parsed as MarkCardSeenResult.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.CardManagement.Requests {
    public class MarkCardSeen : GameRequest {
        public struct Params {
            public string PlayerID;
            public IEnumerable<string> CardDataIDs;
        }

        public MarkCardSeen(Params param, Action<Response> responseCallback) : base(responseCallback) {
            Debug.Assert(!string.IsNullOrEmpty(param.PlayerID), "PlayerId must be set!");
            AddParameter("player_id", param.PlayerID);
            AddParameter("card_codes", param.CardDataIDs);
        }

        public override string ActionName => "mark_card_seen";
        public override ConnectionType ConnectionType => ConnectionType.GameServer;
        public override Type ModelDataType => typeof(MarkCardSeenResult);
    }
}
