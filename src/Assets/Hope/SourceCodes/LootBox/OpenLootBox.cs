/*
 * Builds the open_loot_box request from a player ID and a loot box database ID. Its reply is read
 * as OpenLootBoxModel. LootBoxManager.OpenLootBox sends it and handles the reply.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.LootBox
{
	public class OpenLootBox : GameRequest
	{
        public struct Params
        {
            public string PlayerID;
            public string LootBoxDatabaseID;
        }

        public OpenLootBox(Params args, Action<Response> responseCallback) : base(responseCallback)
        {
            // These asserts only log in Unity, so empty IDs are still added as parameters.
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID must be set!!");
            AddParameter("player_id", args.PlayerID);
            Debug.Assert(!string.IsNullOrEmpty(args.LootBoxDatabaseID), "LootBoxDatabaseID must be set!!");
            AddParameter("loot_box_database_id", args.LootBoxDatabaseID);
        }

        public override Type ModelDataType => typeof(OpenLootBoxModel);
        public override string ActionName => "open_loot_box";
    }
}
