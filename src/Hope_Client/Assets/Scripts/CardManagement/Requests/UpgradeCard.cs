/*
 * Backend request for the upgrade_card action. It asserts that the player and card IDs are
 * non-empty, sends them as player_id and card_code, and has the reply parsed as
 * UpgradeCardResponse; with no ConnectionType override, the base GameRequest's connection applies.
 */
using System;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.CardManagement.Requests {
    public class UpgradeCard : GameRequest {
        public struct Params {
            public string PlayerID;
            public string CardID;
        }

        public UpgradeCard(Params args, Action<Response> response)
            : base(response) {
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID cannot be null or empty");
            Debug.Assert(!string.IsNullOrEmpty(args.CardID), "CardID cannot be null or empty");
            AddParameter("player_id", args.PlayerID);
            AddParameter("card_code", args.CardID);
        }

        public override Type ModelDataType => typeof(UpgradeCardResponse);
        public override string ActionName => "upgrade_card";
    }
}
