/*
 * Builds the game-server "upload_preset" request, carrying a player id, a preset id and the card
 * and equipment id lists. It declares UploadPresetResult as the model its reply is read into.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Log;
using TaltaTix.UserAuthentication;
using UnityEngine;
using UnityEngine.Assertions;

namespace TaltaTix.Hope.PresetManagement.Requests
{
	public class UploadPreset : GameRequest
	{
		public UploadPreset(string playerID, int presetID, IEnumerable<string> cardIDs, IEnumerable<string> equipIDs, Action<Response> response)
			: base(response)
		{
			Debug.Assert(string.IsNullOrEmpty(playerID) == false, "PlayerId must be set!");
			AddParameter("player_id", playerID);
			AddParameter("preset_id", presetID.ToString());
			AddParameter("card_ids", cardIDs);
			AddParameter("equipment_ids", equipIDs);
		}

		public override string ActionName
		{
			get { return "upload_preset"; }
		}

		public override ConnectionType ConnectionType
		{
			get { return ConnectionType.GameServer; }
		}

		public override Type ModelDataType
		{
			get { return typeof(UploadPresetResult); }
		}

		/// <summary>
		/// The "preset" key holds equipment presets and "card_presets" holds card presets, each
		/// keyed by preset id, with the updated user under "user". PresetRequestManager merges all
		/// three into the player data.
		/// </summary>
		public class UploadPresetResult : ResponseData
		{
			[JsonProperty("preset")]
			public Dictionary<int, EquipmentPresetElement[]> EquipmentPresets { get; private set; }

			[JsonProperty("card_presets")]
			public Dictionary<int, CardPresetElement[]> CardPresets { get; private set; }

			[JsonProperty("user")]
			public HopeUser User { get; private set; }
		}
	}
}
