// Stand-in for the game server's player actions: shops, cards, equipment, loot boxes, quests, presets,
// tutorial and appearance, each changing the stored player as its name says.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class World
    {
        private static readonly string[] rarities = { "Common", "Uncommon", "Rare", "Legendary" };

        private void AddPlayerActions()
        {
            actions["mark_card_seen"] = MarkCardSeen;
            actions["mark_equipment_seen"] = MarkEquipmentSeen;
            actions["mark_quest_seen"] = MarkQuestSeen;
            actions["mark_news_seen"] = MarkNewsSeen;
            actions["mark_active_preset"] = MarkActivePreset;
            actions["upload_preset"] = UploadPreset;
            actions["get_card_shop"] = GetCardShop;
            actions["purchase_card"] = PurchaseCard;
            actions["get_equipment_shop"] = GetEquipmentShop;
            actions["purchase_equipment"] = PurchaseEquipment;
            actions["get_emote_shop"] = GetEmoteShop;
            actions["purchase_emote"] = PurchaseEmote;
            actions["add_emote_to_player_inventory"] = PurchaseEmote;
            actions["set_emote_active"] = (s, a) => SetEmoteActive(a, true);
            actions["set_emote_deactivate"] = (s, a) => SetEmoteActive(a, false);
            actions["exchange_currency"] = ExchangeCurrency;
            actions["upgrade_inventory_slots"] = UpgradeInventorySlots;
            actions["upgrade_card"] = UpgradeCard;
            actions["sell_equipment"] = SellEquipment;
            actions["upgrade_equipment"] = UpgradeEquipment;
            actions["set_equipment_lock"] = SetEquipmentLock;
            actions["open_loot_box"] = OpenLootBox;
            actions["get_free_loot_box"] = GetFreeLootBox;
            actions["purchase_loot_box_weapon_master"] = (s, a) => PurchaseLootBox(a, "weapon_master_sale");
            actions["purchase_loot_box_blacksmith"] = (s, a) => PurchaseLootBox(a, "blacksmith_sale");
            actions["claim_quest"] = ClaimQuest;
            actions["reroll_quest"] = RerollQuest;
            actions["fast_forward_quest"] = FastForwardQuest;
            actions["create_tutorial_set"] = CreateTutorialSet;
            actions["save_tutorial_checkpoint"] = SaveTutorialCheckpoint;
            actions["change_character_appearance"] = ChangeAppearance;
            actions["get_profile_stats"] = GetProfileStats;
            actions["buy_product"] = BuyProduct;
            actions["check_social_account"] = CheckSocialAccount;
            actions["link_account"] = LinkAccount;
            actions["unlink_account"] = UnlinkAccount;
        }

        // ---- lookups ----

        private static JObject FindIn(JObject player, string list, string key, string id)
        {
            var item = player[list].FirstOrDefault(x => (string)x[key] == id) as JObject;
            if (item == null)
            {
                throw new GameError(NotFound, $"player has no {list} {id}");
            }
            return item;
        }

        private JObject CardData(string id) => Row("cards", "id", id);

        private JObject EquipmentData(string id)
        {
            return (Table("equipment_weapon").Concat(Table("equipment_armor")).FirstOrDefault(r => (string)r["id"] == id) as JObject)
                ?? throw new GameError(NotFound, "no equipment " + id);
        }

        private int PvpRank(JObject player)
        {
            long rating = (long)User(player)["pvp_rating"];
            return Table("pvp_ranks").Where(r => (long)r["pvp_rating_require"] <= rating).Select(r => (int)r["pvp_rank"]).DefaultIfEmpty(1).Max();
        }

        private long Cfg(string key) => (long)Config[key];

        // ---- cards ----

        // Adds amount of a card; whatever goes over the collecting limit becomes soft currency. Returns the duplicate entry or null.
        private JObject AddCard(JObject player, string code, int amount, List<JObject> changed)
        {
            JObject data = CardData(code);
            string rarity = (string)data["rarity"];
            long limit = Cfg("max_" + rarity.ToLowerInvariant() + "_card");
            var card = player["cards"].FirstOrDefault(c => (string)c["card_code"] == code) as JObject;
            if (card == null)
            {
                card = new JObject { ["amount"] = 0, ["card_code"] = code, ["level"] = 1, ["player_id"] = User(player)["player_id"], ["is_new"] = 1 };
                ((JArray)player["cards"]).Add(card);
            }
            long total = (long)card["amount"] + amount;
            JObject duplicate = null;
            if (total > limit)
            {
                long over = total - limit;
                long soft = over * Math.Max(1, (long)data["price_soft_currency"] / 10);
                Earn(player, "soft_currency", soft);
                duplicate = new JObject { ["card_code"] = code, ["soft_currency"] = soft, ["card_amount_exceeded"] = over };
                total = limit;
            }
            card["amount"] = total;
            ProgressAchievements(player, "collect_card", amount);
            if (!changed.Contains(card))
            {
                changed.Add(card);
            }
            return duplicate;
        }

        private JToken MarkCardSeen(GameSession session, JObject args)
        {
            return new JObject { ["cards"] = MarkSeen(Player(args), "cards", "card_code", ArgList(args, "card_codes")) };
        }

        // Clears the "new" mark of the player's rows with the given keys and returns copies of them.
        private JArray MarkSeen(JObject player, string table, string key, IEnumerable<string> ids)
        {
            var rows = new JArray();
            foreach (string id in ids)
            {
                JObject row = FindIn(player, table, key, id);
                row["is_new"] = 0;
                rows.Add(row.DeepClone());
            }
            return rows;
        }

        private JToken UpgradeCard(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject card = FindIn(player, "cards", "card_code", Arg(args, "card_code"));
            string rarity = ((string)CardData((string)card["card_code"])["rarity"]).ToLowerInvariant();
            JObject level = Table("cards_level").FirstOrDefault(r => (long)r["level"] == (long)card["level"]) as JObject
                ?? throw new GameError(NotFound, "no card level " + card["level"]);
            long needCards = (long)level[rarity + "_card_required"];
            long needSoft = (long)level[rarity + "_soft_currency_required"];
            if (needCards == 0)
            {
                throw new GameError(BadRequest, "card is at its highest level");
            }
            if ((long)card["amount"] < needCards)
            {
                throw new GameError(BadRequest, "not enough cards to upgrade");
            }
            Spend(player, "soft_currency", needSoft);
            card["amount"] = (long)card["amount"] - needCards;
            card["level"] = (long)card["level"] + 1;
            JObject user = User(player);
            user["cardshop_npc_xp"] = (long)user["cardshop_npc_xp"] + (long)level[rarity + "_npc_xp_gain"];
            ProgressQuests(player, "upgrade_card", null, 1);
            return new JObject { ["user"] = user.DeepClone(), ["card"] = card.DeepClone(), ["loot_box"] = new JArray() };
        }

        // ---- equipment ----

        private JObject EquipmentLevel(string rarity, long level)
        {
            return Table("equipment_level").FirstOrDefault(r => (string)r["rarity"] == rarity && (long)r["level"] == level) as JObject
                ?? throw new GameError(NotFound, $"no equipment level {rarity} {level}");
        }

        private JObject NewEquipment(JObject player, JObject data)
        {
            string rarity = (string)data["rarity"];
            JObject level = EquipmentLevel(rarity, 1);
            bool weapon = (long)data["slot_id"] == 6;
            string stat = weapon ? "attack_value" : "armor_value";
            var perks = new JObject();
            int perkCount = Array.IndexOf(rarities, rarity);
            foreach (string key in new[] { "perk_1_uncommon", "perk_2_rare", "perk_3_legendary" }.Take(perkCount))
            {
                string perkId = (string)data[key];
                if (!string.IsNullOrEmpty(perkId) && perkId != "0")
                {
                    JObject perk = Row("equipment_perks", "id", perkId);
                    double v = (double)perk["min_value"] + random.NextDouble() * ((double)perk["max_value"] - (double)perk["min_value"]);
                    perks[perkId] = Math.Round(v, 3).ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            var e = new JObject
            {
                ["player_id"] = User(player)["player_id"],
                ["equipment_database_id"] = NewId(User(player)["player_id"] + "-e"),
                ["slot"] = data["slot_id"],
                ["game_data_id"] = data["id"],
                ["stats"] = Roll((long)level[stat + "_min"], (long)level[stat + "_max"]),
                ["perk_map"] = perks,
                ["level"] = 1,
                ["is_new"] = 1,
                ["is_enhanced"] = 0,
                ["is_locked"] = 0
            };
            ((JArray)player["equipment"]).Add(e);
            var stats = (JObject)player["player_stats"]["stats"];
            stats["lifetime_equipment_count"] = (long)stats["lifetime_equipment_count"] + 1;
            ProgressAchievements(player, "collect_equipment", 1);
            return e;
        }

        private bool InAnyPreset(JObject player, string equipmentDbId)
        {
            return ((JObject)player["presets"]).Properties().Any(p => p.Value.Any(el => (string)el["equipment_database_id"] == equipmentDbId));
        }

        private JToken MarkEquipmentSeen(GameSession session, JObject args)
        {
            return new JObject { ["equipments"] = MarkSeen(Player(args), "equipment", "equipment_database_id", ArgList(args, "equipment_ids")) };
        }

        private JToken SellEquipment(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject e = FindIn(player, "equipment", "equipment_database_id", Arg(args, "equipment_id"));
            if ((long)e["is_locked"] != 0 || InAnyPreset(player, (string)e["equipment_database_id"]))
            {
                throw new GameError(BadRequest, "equipment is locked or in a preset");
            }
            JObject level = EquipmentLevel((string)EquipmentData((string)e["game_data_id"])["rarity"], (long)e["level"]);
            Earn(player, "soft_currency", (long)level[(long)e["is_enhanced"] != 0 ? "enhanced_sell_value" : "sell_value"]);
            e.Remove();
            return new JObject { ["user"] = User(player).DeepClone() };
        }

        private JToken UpgradeEquipment(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject target = FindIn(player, "equipment", "equipment_database_id", Arg(args, "upgrade_equipment_id"));
            JObject data = EquipmentData((string)target["game_data_id"]);
            var used = ArgList(args, "equipment_use_for_upgrade_ids").Select(id => FindIn(player, "equipment", "equipment_database_id", id)).ToList();
            if (used.Contains(target) || used.Any(u => (long)u["is_locked"] != 0 || InAnyPreset(player, (string)u["equipment_database_id"])))
            {
                throw new GameError(BadRequest, "equipment used for the upgrade is locked, in a preset or the target");
            }
            JObject level = EquipmentLevel((string)data["rarity"], (long)target["level"]);
            long power = used.Sum(u =>
            {
                JObject ul = EquipmentLevel((string)EquipmentData((string)u["game_data_id"])["rarity"], (long)u["level"]);
                return (long)ul[(long)u["is_enhanced"] != 0 ? "enhanced_power_given" : "power_given"];
            });
            Spend(player, "soft_currency", (long)level["soft_currency_required_per_item"] * used.Count);
            foreach (JObject u in used)
            {
                u.Remove();
            }
            JObject user = User(player);
            user["blacksmith_npc_xp"] = (long)user["blacksmith_npc_xp"] + (long)level["npc_xp_gain"] * used.Count;
            if (power >= (long)level["power_required"])
            {
                // Enhancing is one step within the item's level, to the level's enhanced range.
                string stat = (long)data["slot_id"] == 6 ? "enhanced_attack_value" : "enhanced_armor_value";
                target["is_enhanced"] = 1;
                target["stats"] = Roll((long)level[stat + "_min"], (long)level[stat + "_max"]);
            }
            ProgressQuests(player, "upgrade_equipment", null, 1);
            return new JObject { ["user"] = user.DeepClone(), ["equipment"] = target.DeepClone(), ["loot_box"] = new JArray() };
        }

        private JToken SetEquipmentLock(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject e = FindIn(player, "equipment", "equipment_database_id", Arg(args, "equipment_database_id"));
            e["is_locked"] = Arg(args, "lock_status") == "1" ? 1 : 0;
            return new JObject { ["equipment"] = e.DeepClone() };
        }

        // ---- presets ----

        private JToken MarkActivePreset(GameSession session, JObject args)
        {
            JObject player = Player(args);
            int preset = int.Parse(Arg(args, "preset_id"));
            if (preset < 1 || preset > Cfg("presets"))
            {
                throw new GameError(BadRequest, "no preset " + preset);
            }
            User(player)["active_preset"] = preset;
            return new JObject();
        }

        private JToken UploadPreset(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string playerId = (string)User(player)["player_id"];
            int preset = int.Parse(Arg(args, "preset_id"));
            if (preset < 1 || preset > Cfg("presets"))
            {
                throw new GameError(BadRequest, "no preset " + preset);
            }
            var cards = new JArray();
            foreach (string code in ArgList(args, "card_ids"))
            {
                FindIn(player, "cards", "card_code", code);
                cards.Add(new JObject { ["player_id"] = playerId, ["card_code"] = code });
            }
            var equipment = new JArray();
            foreach (string id in ArgList(args, "equipment_ids"))
            {
                JObject e = FindIn(player, "equipment", "equipment_database_id", id);
                equipment.Add(new JObject { ["player_id"] = playerId, ["equipment_database_id"] = id, ["game_data_id"] = e["game_data_id"] });
            }
            player["card_presets"][preset.ToString()] = cards;
            player["presets"][preset.ToString()] = equipment;
            var failed = (JObject)User(player)["preset_validation_failed"];
            failed[preset.ToString()] = PresetValid(player, preset) ? 0 : 1;
            return new JObject
            {
                ["preset"] = new JObject { [preset.ToString()] = equipment.DeepClone() },
                ["card_presets"] = new JObject { [preset.ToString()] = cards.DeepClone() },
                ["user"] = User(player).DeepClone()
            };
        }

        // Presets 1-3 are long sword, 4-6 sword and shield, 7-9 great weapon (the client's PresetManager); as its IsPresetValid,
        // a deck of any size is valid.
        private bool PresetValid(JObject player, int preset)
        {
            string weaponType = new[] { "Long Sword", "Sword and Shield", "Great Weapon" }[(preset - 1) / 3 % 3];
            var equipment = player["presets"][preset.ToString()];
            var cards = player["card_presets"][preset.ToString()];
            if (equipment == null || cards == null || equipment.Count() != Cfg("equip_preset_amount"))
            {
                return false;
            }
            var slots = equipment.Select(el => (long)EquipmentData((string)el["game_data_id"])["slot_id"]).ToList();
            var weapon = equipment.Select(el => EquipmentData((string)el["game_data_id"])).FirstOrDefault(d => (long)d["slot_id"] == 6);
            return slots.Distinct().Count() == slots.Count && weapon != null && (string)weapon["type"] == weaponType
                && cards.All(c => (string)CardData((string)c["card_code"])["weapon_class"] == weaponType);
        }

        // ---- shops: offers drawn once a day per player from the game data ----

        private static long SecondsToNextDay()
        {
            DateTime now = DateTime.UtcNow;
            return (long)(now.Date.AddDays(1) - now).TotalSeconds;
        }

        private JArray DailyOffers(JObject player, string shop, Func<IEnumerable<JObject>> source, string idKey, int count)
        {
            JObject server = Server(player);
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            if (server[shop] is JObject existing && (string)existing["day"] == today)
            {
                return (JArray)existing["items"];
            }
            var pool = source().ToList();
            var items = new JArray();
            while (items.Count < count && pool.Count > 0)
            {
                JObject pick = PickWeighted(pool, r => (long?)r["loot_box_weight"] ?? 1);
                pool.Remove(pick);
                items.Add(new JObject { ["item_id"] = pick[idKey], ["bought"] = 0 });
            }
            server[shop] = new JObject { ["day"] = today, ["items"] = items };
            return items;
        }

        private JArray CardOffers(JObject player)
        {
            int rank = PvpRank(player);
            return DailyOffers(player, "card_shop", () => Table("cards").Cast<JObject>().Where(c => (long)c["unlock_rank"] <= rank), "id", 4);
        }

        private JArray EquipmentOffers(JObject player)
        {
            int rank = PvpRank(player);
            return DailyOffers(player, "equipment_shop",
                () => Table("equipment_weapon").Concat(Table("equipment_armor")).Cast<JObject>().Where(e => (long)e["unlock_rank"] <= rank), "id", 4);
        }

        private JArray EmoteOffers(JObject player)
        {
            var owned = player["emote"].Select(e => (string)e["emote_id"]).ToHashSet();
            return DailyOffers(player, "emote_shop", () => Table("emote").Cast<JObject>().Where(e => !owned.Contains((string)e["emote_id"])), "emote_id", 2);
        }

        private static JObject Offer(JArray offers, string id)
        {
            var offer = offers.FirstOrDefault(o => (string)o["item_id"] == id) as JObject;
            if (offer == null)
            {
                throw new GameError(NotFound, "not on offer today: " + id);
            }
            if ((long)offer["bought"] != 0)
            {
                throw new GameError(BadRequest, "already bought today: " + id);
            }
            return offer;
        }

        private JToken GetCardShop(GameSession session, JObject args)
        {
            return new JObject { ["cards"] = CardOffers(Player(args)).DeepClone(), ["time_remaining"] = SecondsToNextDay() };
        }

        private JToken PurchaseCard(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string code = Arg(args, "card_code");
            JObject offer = Offer(CardOffers(player), code);
            Spend(player, "soft_currency", (long)CardData(code)["price_soft_currency"]);
            offer["bought"] = 1;
            var changed = new List<JObject>();
            AddCard(player, code, 1, changed);
            return new JObject { ["user"] = User(player).DeepClone(), ["card"] = changed[0].DeepClone() };
        }

        private JToken GetEquipmentShop(GameSession session, JObject args)
        {
            return new JObject { ["equipment_shop_items"] = EquipmentOffers(Player(args)).DeepClone(), ["time_remaining"] = SecondsToNextDay() };
        }

        private JToken PurchaseEquipment(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string id = Arg(args, "equipment_id");
            JObject offer = Offer(EquipmentOffers(player), id);
            JObject data = EquipmentData(id);
            Spend(player, "soft_currency", (long)data["price_soft_currency"]);
            offer["bought"] = 1;
            JObject e = NewEquipment(player, data);
            return new JObject { ["equipment"] = e.DeepClone(), ["user"] = User(player).DeepClone() };
        }

        private JToken GetEmoteShop(GameSession session, JObject args)
        {
            return new JObject
            {
                ["emote_shop_item"] = new JArray(EmoteOffers(Player(args)).Select(o => o["item_id"])),
                ["time_remaining"] = SecondsToNextDay()
            };
        }

        private JToken PurchaseEmote(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string id = Arg(args, "emote_id");
            if (player["emote"].Any(e => (string)e["emote_id"] == id))
            {
                throw new GameError(BadRequest, "emote already owned");
            }
            Spend(player, "hard_currency", (long)Row("emote", "emote_id", id)["hard_currency_price"]);
            var emote = new JObject { ["emote_id"] = id, ["is_active"] = 0, ["purchased_at"] = Now() };
            ((JArray)player["emote"]).Add(emote);
            return new JObject { ["emote"] = emote.DeepClone(), ["User"] = User(player).DeepClone() };
        }

        private JToken SetEmoteActive(JObject args, bool active)
        {
            JObject player = Player(args);
            JObject emote = FindIn(player, "emote", "emote_id", Arg(args, "emote_id"));
            emote["is_active"] = active ? 1 : 0;
            return new JObject { ["emote"] = emote.DeepClone() };
        }

        private JToken ExchangeCurrency(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string id = Arg(args, "product_id");
            JObject item = Row("soft_currency_shop", "item_id", id);
            Spend(player, "hard_currency", (long)item["price_hard_currency"]);
            bool first = !player["first_offer"].Any(f => (string)f["purchase_id"] == id);
            long amount = (long)item["reward_1_amount"] + (first ? (long)item["first_time_extra"] : 0);
            Earn(player, (string)item["reward_1_id"] == "hc-01" ? "hard_currency" : "soft_currency", amount);
            JToken firstOffer = JValue.CreateNull();
            if (first)
            {
                var offer = new JObject { ["purchase_id"] = id, ["player_id"] = User(player)["player_id"] };
                ((JArray)player["first_offer"]).Add(offer);
                firstOffer = offer.DeepClone();
            }
            return new JObject { ["user"] = User(player).DeepClone(), ["first_offer"] = firstOffer };
        }

        private JToken UpgradeInventorySlots(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject user = User(player);
            // The inventory level indexes the slot table, as the client reads it: its row holds the size and the price of the next.
            JArray slots = Table("inventory_slots");
            int level = (int)(long)user["inventory_level"];
            if (level >= slots.Count - 1)
            {
                throw new GameError(BadRequest, "inventory is at its largest");
            }
            Spend(player, "hard_currency", (long)slots[level]["hard_currency_upgrade_price"]);
            user["inventory_level"] = (long)user["inventory_level"] + 1;
            return new JObject { ["user"] = user.DeepClone() };
        }

        // ---- loot boxes ----

        private JObject AddLootBox(JObject player, string lootBoxId)
        {
            Row("loot_box", "id", lootBoxId);
            var box = new JObject
            {
                ["loot_box_database_id"] = NewId(User(player)["player_id"] + "-lb"),
                ["loot_box_id"] = lootBoxId,
                ["player_level"] = User(player)["level"],
                ["pvp_rank"] = PvpRank(player)
            };
            ((JArray)player["loot_boxes"]).Add(box);
            return box;
        }

        private string RollRarity(JObject box, string kind)
        {
            return PickWeighted(rarities, r => (long?)box[r.ToLowerInvariant() + "_" + kind + "_weight"] ?? 0);
        }

        private JToken OpenLootBox(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject owned = FindIn(player, "loot_boxes", "loot_box_database_id", Arg(args, "loot_box_database_id"));
            JObject box = Row("loot_box", "id", (string)owned["loot_box_id"]);
            int rank = (int)(long)owned["pvp_rank"];
            owned.Remove();
            long Get(string key) => (long?)box[key] ?? 0;

            var changedCards = new List<JObject>();
            var received = new Dictionary<string, int>();
            var duplicates = new JArray();
            var newEquipment = new JArray();
            void GiveCard(string code, int amount)
            {
                JObject dup = AddCard(player, code, amount, changedCards);
                if (dup != null)
                {
                    duplicates.Add(dup);
                }
                received[code] = (received.TryGetValue(code, out int n) ? n : 0) + amount;
            }
            void GiveRandomCard(string rarity)
            {
                var pool = Table("cards").Cast<JObject>().Where(c => (long)c["unlock_rank"] <= rank).ToList();
                var ofRarity = pool.Where(c => (string)c["rarity"] == rarity).ToList();
                JObject card = PickWeighted(ofRarity.Count > 0 ? ofRarity : pool, c => (long)c["loot_box_weight"]);
                string r = ((string)card["rarity"]).ToLowerInvariant();
                GiveCard((string)card["id"], Roll(Get(r + "_card_amount_min"), Math.Max(1, Get(r + "_card_amount_max"))));
            }
            void GiveRandomEquipment(string rarity)
            {
                var pool = Table("equipment_weapon").Concat(Table("equipment_armor")).Cast<JObject>().Where(e => (long)e["unlock_rank"] <= rank).ToList();
                var ofRarity = pool.Where(e => (string)e["rarity"] == rarity).ToList();
                newEquipment.Add(NewEquipment(player, PickWeighted(ofRarity.Count > 0 ? ofRarity : pool, e => (long)e["loot_box_weight"])).DeepClone());
            }

            long soft = Roll(Get("soft_currency_min"), Get("soft_currency_max"));
            long hard = Roll(Get("hard_currency_min"), Get("hard_currency_max"));
            foreach (string r in rarities.Skip(1))
            {
                for (int i = 0; i < Get(r.ToLowerInvariant() + "_card_count"); i++)
                {
                    GiveRandomCard(r);
                }
                for (int i = 0; i < Get(r.ToLowerInvariant() + "_equipment_count"); i++)
                {
                    GiveRandomEquipment(r);
                }
            }
            for (int i = 0; i < Get("random_rarity_card_count"); i++)
            {
                GiveRandomCard(RollRarity(box, "card"));
            }
            for (int i = 0; i < Get("random_rarity_equipment_count"); i++)
            {
                GiveRandomEquipment(RollRarity(box, "equipment"));
            }
            for (int k = 1; k <= 4; k++)
            {
                string reward = (string)box[$"fixed_reward_{k}"];
                long amount = Get($"fixed_reward_{k}_amount");
                switch ((string)box[$"fixed_reward_{k}_type"])
                {
                    case "card": GiveCard(reward, (int)amount); break;
                    case "equipment": for (int i = 0; i < amount; i++) newEquipment.Add(NewEquipment(player, EquipmentData(reward)).DeepClone()); break;
                    case "soft_currency": soft += amount; break;
                    case "hard_currency": hard += amount; break;
                }
            }
            Earn(player, "soft_currency", soft);
            Earn(player, "hard_currency", hard);
            var stats = (JObject)player["player_stats"]["stats"];
            stats["cards_found"] = (long)stats["cards_found"] + received.Values.Sum();
            string playerId = (string)User(player)["player_id"];
            return new JObject
            {
                ["user"] = User(player).DeepClone(),
                ["equipments"] = newEquipment,
                ["cards"] = new JArray(changedCards.Select(c => c.DeepClone())),
                ["cards_rewards"] = new JArray(received.Select(kv => new JObject
                {
                    ["amount"] = kv.Value, ["card_code"] = kv.Key, ["level"] = 1, ["player_id"] = playerId, ["is_new"] = 1
                })),
                ["soft_currency_duplicates"] = duplicates,
                ["hard_currency"] = hard,
                ["soft_currency"] = soft
            };
        }

        private JToken GetFreeLootBox(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject daily = FindIn(player, "daily_reward", "reward_id", "daily_lootbox");
            if ((DateTime.UtcNow - ParseTime(daily["claimed_timestamp"])).TotalHours < Cfg("free_loot_box_cooldown"))
            {
                throw new GameError(BadRequest, "free loot box is cooling down");
            }
            daily["claimed_timestamp"] = Now();
            string boxId = (string)Table("loot_box").FirstOrDefault(b => (long?)b["price_hard_currency"] == null && (string)b["loot_box_type"] == "Normal")?["id"]
                ?? throw new GameError(NotFound, "no free loot box in game data");
            JObject box = AddLootBox(player, boxId);
            return new JObject { ["free_loot_box"] = box.DeepClone(), ["daily_reward"] = new JArray(daily.DeepClone()) };
        }

        private JToken PurchaseLootBox(JObject args, string category)
        {
            JObject player = Player(args);
            long amount = long.Parse(Arg(args, "amount"));
            JObject offer = Table("shop_loot_box").FirstOrDefault(o => (string)o["category"] == category && (long)o["loot_box_amount"] == amount) as JObject
                ?? throw new GameError(NotFound, $"no {category} offer of {amount}");
            string boxId = (string)args["loot_box_id"];
            if (string.IsNullOrEmpty(boxId))
            {
                int rank = PvpRank(player);
                boxId = (string)Table("loot_box").Where(b => (string)b["category"] == category && (long?)b["price_hard_currency"] > 0 && (long)b["pvp_rank"] <= rank)
                    .OrderByDescending(b => (long)b["pvp_rank"]).FirstOrDefault()?["id"] ?? throw new GameError(NotFound, "no loot box for " + category);
            }
            else if ((string)Row("loot_box", "id", boxId)["category"] != category)
            {
                throw new GameError(BadRequest, boxId + " is not a " + category + " loot box");
            }
            Spend(player, "hard_currency", (long)offer["price_hard_currency"]);
            var boxes = new JArray();
            for (int i = 0; i < amount; i++)
            {
                boxes.Add(AddLootBox(player, boxId).DeepClone());
            }
            return new JObject { ["user"] = User(player).DeepClone(), ["lootboxes"] = boxes };
        }

        // ---- quests ----

        // A new regular quest drawn from the game data, or the named event quest.
        private JObject NewQuest(JObject player, string exceptId, bool searching, string eventId = null)
        {
            var have = player["quests"].Select(q => (string)q["quest_game_data_id"]).ToHashSet();
            int rank = PvpRank(player);
            var pool = Table("quests").Cast<JObject>()
                .Where(q => eventId != null ? (string)q["quest_id"] == eventId
                    : (string)q["type"] == "Regular" && (string)q["quest_level"] != "Tutorial" && (long)q["pvp_rank"] <= rank
                    && !have.Contains((string)q["quest_id"]) && (string)q["quest_id"] != exceptId).ToList();
            if (pool.Count == 0)
            {
                return null;
            }
            JObject data = pool[random.Next(pool.Count)];
            DateTime now = DateTime.UtcNow;
            int minutes = int.TryParse((string)data["finding_time"], out int m) ? m : 0;
            var quest = new JObject
            {
                ["player_id"] = User(player)["player_id"],
                ["quest_database_id"] = NewId(User(player)["player_id"] + "-q"),
                ["quest_game_data_id"] = data["quest_id"],
                ["quest_type_progress"] = 0,
                ["quest_order"] = player["quests"].Select(q => (long)q["quest_order"]).DefaultIfEmpty(0).Max() + 1,
                ["start_timestamp"] = searching ? now.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") : "1970-01-01T00:00:00Z",
                ["end_timestamp"] = searching ? now.AddMinutes(minutes).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") : "1970-01-01T00:00:00Z",
                ["quest_objective_value"] = data["quest_objective_value"],
                ["quest_objective_type"] = null,
                ["is_event"] = eventId != null ? 1 : 0,
                ["is_new"] = 1
            };
            ((JArray)player["quests"]).Add(quest);
            return quest;
        }

        private JToken MarkNewsSeen(GameSession session, JObject args)
        {
            JObject server = Server(Player(args));
            if (!(server["news_seen"] is JArray seen))
            {
                seen = new JArray();
                server["news_seen"] = seen;
            }
            string type = Arg(args, "news_type");
            if (!seen.Any(x => (string)x == type))
            {
                seen.Add(type);
            }
            return new JObject();
        }

        private JToken MarkQuestSeen(GameSession session, JObject args)
        {
            JObject player = Player(args);
            foreach (string id in ArgList(args, "quest_ids"))
            {
                FindIn(player, "quests", "quest_database_id", id)["is_new"] = 0;
            }
            return new JObject();
        }

        private JToken ClaimQuest(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject quest = FindIn(player, "quests", "quest_database_id", Arg(args, "quest_db_id"));
            JObject data = Row("quests", "quest_id", (string)quest["quest_game_data_id"]);
            if ((long)quest["quest_type_progress"] < (long)data["quest_type_amount"])
            {
                throw new GameError(BadRequest, "quest is not complete");
            }
            quest.Remove();
            JObject user = User(player);
            user["xp"] = (long)user["xp"] + (long)data["xp_reward"];
            long xp = (long)user["xp"];
            user["level"] = Table("player_level").Where(l => (long)l["xp_required"] <= xp).Select(l => (long)l["player_level"]).DefaultIfEmpty(1).Max();
            JObject box = string.IsNullOrEmpty((string)data["loot_box_id"]) ? null : AddLootBox(player, (string)data["loot_box_id"]);
            JObject next = NewQuest(player, (string)data["quest_id"], true);
            return new JObject
            {
                ["user"] = user.DeepClone(),
                ["new_quest"] = next?.DeepClone() ?? JValue.CreateNull(),
                ["loot_box"] = box?.DeepClone() ?? JValue.CreateNull()
            };
        }

        private JToken RerollQuest(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject user = User(player);
            if (DateTime.UtcNow < ParseTime(user["quest_reroll_ts"]).AddHours(Cfg("reroll_cooldown")))
            {
                throw new GameError(BadRequest, "reroll is cooling down");
            }
            JObject quest = FindIn(player, "quests", "quest_database_id", Arg(args, "quest_db_id"));
            JObject next = NewQuest(player, (string)quest["quest_game_data_id"], false) ?? throw new GameError(NotFound, "no other quest to draw");
            next["quest_order"] = quest["quest_order"];
            quest.Remove();
            user["quest_reroll_ts"] = Now();
            return new JObject { ["new_quest"] = next.DeepClone(), ["user"] = user.DeepClone() };
        }

        // Ends a quest's search now; fast_forward_limit counts the day's uses (reset fast_forward_reset_time hours after
        // the first), and the price is quest_fast_forward_price per started quest_fast_forward_time minutes left; the
        // tutorial's event quest is free.
        private JToken FastForwardQuest(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject user = User(player);
            JObject quest = FindIn(player, "quests", "quest_database_id", Arg(args, "quest_db_id"));
            JObject data = Row("quests", "quest_id", (string)quest["quest_game_data_id"]);
            JObject server = Server(player);
            DateTime now = DateTime.UtcNow;
            if (server["fast_forward_ts"] == null || now >= ParseTime(server["fast_forward_ts"]).AddHours(Cfg("fast_forward_reset_time")))
            {
                server["fast_forward_ts"] = Now();
                user["fast_forward_limit"] = 0;
            }
            if ((long)user["fast_forward_limit"] >= Cfg("quest_fast_forward_limit"))
            {
                throw new GameError(BadRequest, "no fast forwards left today");
            }
            bool tutorial = (string)data["type"] == "Event" && (string)data["quest_id"] == (string)Config["fast_forward_tutorial_quest_id"];
            double minutes = (ParseTime(quest["end_timestamp"]) - now).TotalMinutes;
            if (minutes <= 0 && !tutorial)
            {
                throw new GameError(BadRequest, "quest is not searching");
            }
            Spend(player, "hard_currency", tutorial ? 0 : (long)Math.Ceiling(minutes / Cfg("quest_fast_forward_time")) * Cfg("quest_fast_forward_price"));
            user["fast_forward_limit"] = (long)user["fast_forward_limit"] + 1;
            quest["end_timestamp"] = Now();
            return new JObject { ["user"] = user.DeepClone(), ["new_quests"] = new JArray(quest.DeepClone()) };
        }

        // Advances the player's active quests whose objective matches; pushes progression events to the player's session.
        private void ProgressQuests(JObject player, string objective, string value, int amount)
        {
            var progress = new JObject();
            DateTime now = DateTime.UtcNow;
            foreach (JObject quest in player["quests"])
            {
                JObject data = Table("quests").FirstOrDefault(q => (string)q["quest_id"] == (string)quest["quest_game_data_id"]) as JObject;
                if (data == null || (string)data["quest_objective"] != objective || now < ParseTime(quest["end_timestamp"])
                    || (!string.IsNullOrEmpty((string)data["quest_objective_value"]) && (string)data["quest_objective_value"] != value))
                {
                    continue;
                }
                long target = (long)data["quest_type_amount"];
                long before = (long)quest["quest_type_progress"];
                if (before >= target)
                {
                    continue;
                }
                quest["quest_type_progress"] = Math.Min(target, before + amount);
                progress[(string)quest["quest_database_id"]] = quest["quest_type_progress"];
            }
            if (progress.Count > 0 && online.TryGetValue((string)User(player)["player_id"], out var session))
            {
                session.PushEvent("QUEST_PROGRESSION", new JObject { ["quest_progress"] = progress });
                foreach (var p in progress.Properties())
                {
                    JObject quest = FindIn(player, "quests", "quest_database_id", p.Name);
                    if ((long)p.Value >= (long)Row("quests", "quest_id", (string)quest["quest_game_data_id"])["quest_type_amount"])
                    {
                        session.PushEvent("COMPLETED_QUEST", new JObject { ["completed_quest"] = p.Name });
                    }
                }
            }
        }

        // ---- tutorial, appearance, profile, social ----

        private JObject TutorialSet(JObject player, string set, bool create)
        {
            var entry = player["tutorial_checkpoints"].FirstOrDefault(t => (string)t["tutorial_set"] == set) as JObject;
            if (entry == null && create)
            {
                entry = new JObject { ["tutorial_set"] = set, ["steps_from_checkpoint"] = new JObject() };
                ((JArray)player["tutorial_checkpoints"]).Add(entry);
            }
            return entry ?? throw new GameError(NotFound, "tutorial set not started: " + set);
        }

        // The skip_tutorials setting (comma-separated sets, "none" for none) registers players who finished those sets;
        // the combat tutorial ends with the character created.
        private void SkipTutorials(JObject player)
        {
            foreach (string set in settings.SkipTutorials.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                foreach (JToken step in Table("tutorial_check_point").Where(t => (string)t["tutorial_set"] == set))
                {
                    ((JObject)TutorialSet(player, set, true)["steps_from_checkpoint"])[(string)step["check_point"]] = 1;
                }
                if (set == "combat_tutorial")
                {
                    User(player)["character_created"] = 1;
                }
            }
        }

        private JToken CreateTutorialSet(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string set = Arg(args, "tutorial_set");
            Table("tutorial_check_point").First(t => (string)t["tutorial_set"] == set);
            TutorialSet(player, set, true);
            return new JObject();
        }

        private JToken SaveTutorialCheckpoint(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string set = Arg(args, "tutorial_set");
            string checkpoint = Arg(args, "checkpoint_id");
            var steps = (JObject)TutorialSet(player, set, true)["steps_from_checkpoint"];
            var table = Table("tutorial_check_point").Where(t => (string)t["tutorial_set"] == set).Select(t => (string)t["check_point"]).ToList();
            bool ended = table.All(c => steps[c] != null);
            steps[checkpoint] = 1;
            if (set == "tutorial_quest_1" && !ended && table.All(c => steps[c] != null))
            {
                // The first quest tutorial's end gives the second's quest: the fast-forward event quest, already searching.
                JObject quest = NewQuest(player, null, true, (string)Config["fast_forward_tutorial_quest_id"]);
                session.PushEvent("TUTORIAL_FINISHED_QUESTS", new JObject { ["quests"] = new JArray(quest.DeepClone()) });
            }
            return new JObject();
        }

        private JToken ChangeAppearance(GameSession session, JObject args)
        {
            JObject player = Player(args);
            JObject user = User(player);
            if ((long)user["character_created"] != 0)
            {
                Spend(player, "hard_currency", Cfg("tailor_shop_price"));
            }
            foreach (string key in new[] { "name", "gender", "face_preset", "hair_color", "eye_color", "skin_color" })
            {
                user[key] = Arg(args, key);
            }
            user["character_created"] = 1;
            return new JObject { ["user"] = user.DeepClone() };
        }

        private JToken GetProfileStats(GameSession session, JObject args)
        {
            JObject player = Player(args);
            var user = (JObject)User(player).DeepClone();
            if (string.IsNullOrEmpty((string)user["clan_id"]))
            {
                user["clan_id"] = null; // a profile without a clan names none (the client looks its clan up otherwise)
            }
            return new JObject
            {
                ["user"] = user,
                ["stats"] = player["player_stats"]["stats"].DeepClone(),
                ["equipment_preset"] = player["presets"].DeepClone(),
                ["card_preset"] = player["card_presets"].DeepClone()
            };
        }

        private JToken CheckSocialAccount(GameSession session, JObject args)
        {
            string facebookId = Arg(args, "facebook_id");
            JObject found = players.Values.FirstOrDefault(p => (string)User(p)["facebook_id"] == facebookId);
            return new JObject { ["player_id"] = found != null ? User(found)["player_id"] : JValue.CreateNull() };
        }

        private JToken LinkAccount(GameSession session, JObject args)
        {
            JObject player = Player(args);
            string facebookId = Arg(args, "facebook_id");
            if (players.Values.Any(p => p != player && (string)User(p)["facebook_id"] == facebookId))
            {
                throw new GameError(BadRequest, "facebook id is linked to another player");
            }
            User(player)["facebook_id"] = facebookId;
            return new JObject { ["user"] = User(player).DeepClone() };
        }

        private JToken UnlinkAccount(GameSession session, JObject args)
        {
            JObject player = Player(args);
            User(player)["facebook_id"] = "";
            return new JObject { ["user"] = User(player).DeepClone() };
        }
    }
}
