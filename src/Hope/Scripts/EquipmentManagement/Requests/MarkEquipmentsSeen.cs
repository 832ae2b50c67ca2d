/*
 * Defines the mark_equipment_seen backend request, which sends the player id and the list of
 * equipment ids. It also defines the result type, whose equipments array is read from the
 * equipments JSON key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
namespace TaltaTix.Hope.EquipmentManagement.Requests
{
	public class MarkEquipmentsSeen : GameRequest
	{
		public struct Params
		{
			public string PlayerID;
			public IEnumerable<string> EquipmentDbIds;
		}

		public override Type ModelDataType => typeof(MarkEquipmentSeenResult);

		public override string ActionName => "mark_equipment_seen";

		public MarkEquipmentsSeen(Params param, Action<Response> responseCallback) : base(responseCallback)
		{
			// Count() walks the whole sequence. When assertions are enabled, an empty sequence
			// logs this message.
			Debug.Assert(param.EquipmentDbIds.Count() > 0, "Please provide equipment db ids to mark");

			AddParameter("player_id", param.PlayerID);
			AddParameter("equipment_ids", param.EquipmentDbIds);
		}
	}

	public class MarkEquipmentSeenResult : ResponseData
	{
		[Newtonsoft.Json.JsonProperty("equipments")]
		public PlayerEquipment[] equipments;
	}
}
