// Stand-in for the game server's receipt validation (buy_product): it accepts a Google Play receipt only for its own
// app package and a store product of the game data, each order once, and grants the product's currencies.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class World
    {
        public const int InvalidAppId = 4002;
        public const int UsedReceipt = 4003;

        private JToken BuyProduct(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject purchase;
            try
            {
                purchase = JObject.Parse((string)JObject.Parse(Arg(args, "receipt"))["json"]);
            }
            catch (Exception)
            {
                throw new GameError(InvalidReceipt, "receipt unreadable");
            }
            if ((string)purchase["packageName"] != settings.PackageName)
            {
                throw new GameError(InvalidAppId, "receipt of another app");
            }
            string storeId = (string)purchase["productId"];
            JObject product = Table("game_products").Cast<JObject>().FirstOrDefault(p => p["store_product_ids"].Any(s => (string)s["store_product_id"] == storeId));
            if (product == null || storeId != Arg(args, "product_id") || (long?)purchase["purchaseState"] != 0)
            {
                throw new GameError(InvalidReceipt, "receipt not valid for " + storeId);
            }
            JArray orders = Server(player)["orders"] as JArray ?? new JArray();
            if (orders.Any(o => (string)o == (string)purchase["orderId"]))
            {
                throw new GameError(UsedReceipt, "receipt already used");
            }
            orders.Add((string)purchase["orderId"]);
            Server(player)["orders"] = orders;

            JObject payload = JObject.Parse((string)product["payload"]);
            JObject user = User(player);
            user["hard_currency"] = (long)user["hard_currency"] + ((long?)payload["hard_currency"] ?? 0);
            user["soft_currency"] = (long)user["soft_currency"] + ((long?)payload["soft_currency"] ?? 0);
            return new JObject { ["user"] = user.DeepClone(), ["cards"] = new JArray(), ["equipments"] = new JArray(), ["lootboxes"] = new JArray() };
        }
    }
}
