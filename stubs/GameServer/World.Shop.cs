// Stand-in for the game server's receipt validation (buy_product): it accepts a Google Play receipt only for its own
// app package and a store product of the game data, each order once, and grants the product's contents (currencies,
// with the first-time extra on a product's first purchase, cards, gear and loot boxes).
using System;
using System.Collections.Generic;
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
            bool first = !player["first_offer"].Any(f => (string)f["purchase_id"] == storeId);
            Earn(player, "hard_currency", ((long?)payload["hard_currency"] ?? 0) + (first ? (long?)payload["first_time_extra"] ?? 0 : 0));
            Earn(player, "soft_currency", (long?)payload["soft_currency"] ?? 0);
            var cards = new List<JObject>();
            foreach (JProperty card in (payload["cards"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                AddCard(player, card.Name, (int)card.Value, cards);
            }
            JArray equipment = new JArray(payload["equipment"]?.Select(id => NewEquipment(player, EquipmentData((string)id)).DeepClone()) ?? Enumerable.Empty<JToken>());
            JArray boxes = new JArray(payload["lootboxes"]?.Select(id => AddLootBox(player, (string)id).DeepClone()) ?? Enumerable.Empty<JToken>());
            JToken firstOffer = JValue.CreateNull();
            if (first)
            {
                var offer = new JObject { ["purchase_id"] = storeId, ["player_id"] = User(player)["player_id"] };
                ((JArray)player["first_offer"]).Add(offer);
                firstOffer = offer.DeepClone();
            }
            return new JObject
            {
                ["user"] = User(player).DeepClone(), ["cards"] = new JArray(cards.Select(c => c.DeepClone())), ["equipments"] = equipment,
                ["lootboxes"] = boxes, ["first_offer"] = firstOffer,
            };
        }
    }
}
