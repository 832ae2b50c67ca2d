/*
 * Builds the backend request that marks one preset as the player's active preset. The constructor
 * asserts the id lies within the configured preset count, then attaches the current player's id
 * and the preset id as string parameters. It declares no response model type.
 */
using System;
using TaltaTix.Hope.EquipmentManagement.Requests;
using UnityEngine;

// CLIENT REQUESTS
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using TaltaTix.Utilities;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.UserAuthentication;

namespace TaltaTix.Hope.PlayerManagement
{
    public class MarkActivePreset : GameRequest
    {
        public MarkActivePreset(int presetID, Action<Response> responseCallback) 
            : base(responseCallback)
        {
            Debug.Assert(presetID.Between(1, GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.Presets), "Preset id out of bound");
            AddParameter("player_id", CurrentPlayer.Profile.PlayerId);
            AddParameter("preset_id", presetID.ToString());
        }

        public override Type ModelDataType
        {
            get { return null; }
        }

        public override string ActionName
        {
            get { return "mark_active_preset"; }
        }
    }
}
