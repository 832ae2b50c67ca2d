/*
 * Sends the two preset requests to the backend and, for uploads, writes the server's reply back
 * into the player's data before handing the response to the caller. SaveActivePreset forwards the
 * caller's callback unchanged. SavePreset wraps it, so that OnPresetSaved first stores the
 * returned user profile, card presets and equipment presets.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement.Requests;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Log;
using TaltaTix.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Assertions;

namespace TaltaTix.Hope.PresetManagement
{
	public class PresetRequestManager
	{
		private readonly Player player;

		public PresetRequestManager(Player player)
		{
			this.player = player;
		}

		/// <summary>
		/// The callback receives the response directly, and no local data is updated here.
		/// </summary>
		public void SaveActivePreset(int presetID, Action<Response> saveCallback)
		{
			MarkActivePreset request = new MarkActivePreset(presetID, saveCallback);
			BackendService.Instance.SendRequest(request);
		}

		/// <summary>
		/// The card and equipment presets must share one id. Cards are sent by their game-data ids
		/// and equipment by GetEquipmentIDs.
		/// </summary>
		public void SavePreset(CardPreset cardPreset, EquipmentPreset equipPreset, Action<Response> saveCallback)
		{
			Debug.Assert(player == PlayerManager.Instance.CurrentPlayer);
			Debug.Assert(cardPreset.CardPresetID == equipPreset.EquipmentPresetID, "Card-Equipment PresetID mismatch");
			string playerID = player.Data.User.PlayerId;
			int presetID = cardPreset.CardPresetID;
			IEnumerable<string> cardIDs = cardPreset.Cards.Select(c => c.GameDataID);
			IEnumerable<string> equipIDs = equipPreset.GetEquipmentIDs();
			Action<Response> response = response1 => OnPresetSaved(response1, cardPreset, equipPreset, saveCallback);

			UploadPreset uploadRequest = new UploadPreset(playerID, presetID, cardIDs, equipIDs, response);
			BackendService.Instance.SendRequest(uploadRequest);
		}

		/// <summary>
		/// On success each returned card preset replaces the local data and its CardPreset is
		/// refreshed, and each returned equipment preset replaces its entry and raises the change
		/// event. The callback runs for success and failure alike, after the data is updated, and
		/// may be null.
		/// </summary>
		private void OnPresetSaved(Response response, CardPreset preset, EquipmentPreset equipPreset, Action<Response> saveCallback)
		{
			string msg = response.ExceptionMessage;
			if (response.IsSuccess)
			{
				ResponseSuccess success = response as ResponseSuccess;
				Debug.Assert(success != null && success.ModelData is UploadPreset.UploadPresetResult);
				UploadPreset.UploadPresetResult result = success.ModelData as UploadPreset.UploadPresetResult;
				CurrentPlayer.UpdatePlayerProfile(result.User, true);

				Debug.Assert(result != null && result.CardPresets != null, "Invalid ChangeActivePresetResult, missing card preset data!");
				foreach (var pair in result.CardPresets)
				{
					player.Data.CardPresets[pair.Key] = pair.Value;
					player.CardManager.GetPreset(pair.Key).Refresh();
				}

				Debug.Assert(result != null && result.EquipmentPresets != null, "Invalid ChangeActivePresetResult, missing equipment preset data!");
				foreach (var pair in result.EquipmentPresets)
				{
					Debug.Assert(player.Data.EquipmentPresets.ContainsKey(pair.Key));
					player.Data.EquipmentPresets[pair.Key] = pair.Value;
					player.Data.RaiseEquipmentPresetChanged(pair.Key);
				}
			}

			if (saveCallback != null)
			{
				saveCallback(response);
			}
		}
	}
}
