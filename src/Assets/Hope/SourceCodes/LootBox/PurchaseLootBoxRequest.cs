/*
 * Base for loot box purchase requests. It carries player ID, loot box ID and amount, and reads
 * replies as PurchaseLootBoxModel.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.LootBox
{
    public abstract class PurchaseLootBoxRequest : GameRequest
    {
        public struct Params
        {
            public string PlayerID;
            public string LootBoxID;
            public long Amount;
        }

        /// <summary>
        /// The base gets a null response callback, so the handler must be attached later.
        /// LootBoxManager.PurchaseLootBox does this with AddResponseCallback.
        /// </summary>
        public PurchaseLootBoxRequest(Params args) : base(null)
        {
            Debug.Assert(!string.IsNullOrEmpty(args.PlayerID), "PlayerID must be set!");
            Debug.Assert(!string.IsNullOrEmpty(args.LootBoxID), "LootBoxID must be set!");
            Debug.Assert(args.Amount > 0, "Amount must be set!");

            AddParameter("player_id", args.PlayerID);
            AddParameter("loot_box_id", args.LootBoxID);
            // The amount is sent as its decimal string, for example 3 becomes "3".
            AddParameter("amount", args.Amount.ToString());
        }

        public override Type ModelDataType => typeof(PurchaseLootBoxModel);
        public override string ActionName => string.Empty;
    }
}
