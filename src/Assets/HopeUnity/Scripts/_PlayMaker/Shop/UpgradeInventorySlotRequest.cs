/*
 * Builds the backend request for the "upgrade_inventory_slots" action, tagged with the current
 * player's ID; the response is parsed into UpgradeInventorySlotModel and handed to the given
 * callback.
 */
using TaltaTix.Backend;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using System;
using UnityEngine;

namespace TaltaTix.Hope.Shop
{
    public class UpgradeInventorySlotRequest : GameRequest
    {
        public override Type ModelDataType { get { return typeof(UpgradeInventorySlotModel); } }
        public override string ActionName { get { return "upgrade_inventory_slots"; } }

        public UpgradeInventorySlotRequest(Action<Response> responseCallback) : base(responseCallback)
        {
            // The ID is read at construction, so a profile must already be loaded; the assertion
            // only logs and does not stop an empty ID from being sent.
            string playerID = CurrentPlayer.Profile.PlayerId;
            Debug.Assert(!string.IsNullOrEmpty(playerID), "PlayerID must be set!!");
            AddParameter("player_id", playerID);
        }
    }
}
