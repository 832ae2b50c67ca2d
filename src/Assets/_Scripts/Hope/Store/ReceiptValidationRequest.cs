/*
 * Describes the game-server request with action name "buy_product", whose reply is read as a
 * StoreResponseModel. It adds no parameters of its own, and its response callback is optional,
 * defaulting to null.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.LootBox;
using TaltaTix.Utilities;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Purchase
{
    internal class ReceiptValidationRequest : GameRequest
    {
        public ReceiptValidationRequest(Action<Response> response = null) : base(response) { }

        public override ConnectionType ConnectionType
        {
            get { return ConnectionType.GameServer; }
        }

        public override Type ModelDataType
        {
            get { return typeof(StoreResponseModel); }
        }

        public override string ActionName
        {
            get { return "buy_product"; }
        }
    }
}
