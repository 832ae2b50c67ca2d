/*
 * Records shop, preview, purchase and NPC-experience events by building a string-keyed parameter
 * dictionary per event and passing it to the AnalyticsManager singleton under a fixed event name.
 * Two counters kept on the instance, shopViewCount and isPaidSession, are copied into most
 * purchase events, so what they report depends on which shop opens and real-money purchases were
 * logged earlier on the same instance. Emote preview counts and the last seen NPC experience
 * values live in the shared HopeAnalyticsCache. Real-money purchases go through
 * CreateIAPTransactionParameters and the currency helpers, which nest spent and received amounts
 * inside the event's parameters. NPC experience events are raised only after OnPlayerLoggedIn has
 * subscribed to the player's UserDataChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using Newtonsoft.Json;
using TaltaTix.Analytics;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Shop;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using TaltaTix.Store.Model;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Performance;

namespace TaltaTix.Hope.Analytics.Modules
{
    public class HopeAnalyticsShop : BaseHopeAnalyticsModule
    {
        /// <summary>
        /// Holds emote preview counts between OnEmotePreviewStarted and LogBuyEmote, and the NPC
        /// experience values that OnUserDataChanged compares against and saves.
        /// </summary>
        HopeAnalyticsCache cache;

        /// <summary>
        /// The player whose UserDataChanged event is subscribed; it stays null until
        /// OnPlayerLoggedIn runs, so no NPC experience is logged before then.
        /// </summary>
        Player player;

        /// <summary>
        /// Number of LogOpenShop calls over this instance's lifetime; it is never reset here, so it
        /// is not a per-visit count.
        /// </summary>
        int shopViewCount;

        /// <summary>
        /// Starts false and becomes true only after a real-money transaction is logged, so the
        /// first such transaction still reports false and later events report true.
        /// </summary>
        bool isPaidSession;

        public HopeAnalyticsShop(HopeAnalyticsCache cache)
        {
            this.cache = cache;
        }

        public void OnPlayerLoggedIn()
        {
            // Detaches the handler from the previous player first, so that logging in twice does
            // not leave two subscriptions that would log each experience gain twice.
            if(player != null)
            {
                player.Data.UserDataChanged -= OnUserDataChanged;
            }

            player = CurrentPlayer.Player;
            player.Data.UserDataChanged += OnUserDataChanged;
        }

        public void LogOpenShop()
        {
            SafeInvoke.Invoke(() =>
            {
                Singleton<AnalyticsManager>.Instance.LogEvent("shopOpen", null);
                // The counter is increased after the event is sent, so the shopOpen event itself
                // carries no count.
                shopViewCount++;
            });
        }

        public void OnEmotePreviewStarted(string emoteID)
        {
            // This count is read back later by LogBuyEmote as previewCount.
            SafeInvoke.Invoke(() => cache.IncreaseEmotePreviewCount(emoteID));
        }

        public void LogNotEnoughCurrency(AnalyticsEnum.PurchaseType purchaseType, string productID, long price, CurrencyID currency)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "purchaseType", purchaseType.ToString() },
                    { "isPaidSession", isPaidSession }
                };

                // productID is optional here, and the key is left out when it is null or empty.
                if (!string.IsNullOrEmpty(productID))
                {
                    parameters.Add("productID", productID);
                }

                // Only hard and soft currency are accepted; any other currency throws before
                // LogEvent runs, so no event is sent for it.
                if (currency == CurrencyID.HardCurrency)
                {
                    parameters.Add("hardCurrencyCost", price);
                }
                else if (currency == CurrencyID.SoftCurrency)
                {
                    parameters.Add("softCurrencyCost", price);
                }
                else
                {
                    throw new Exception("Invalid Currency");
                }

                Singleton<AnalyticsManager>.Instance.LogEvent("notEnoughCurrency", parameters);
            });
        }

        public void LogCharacterCustomized(string faceStyleID, string hairColorID, string eyeColorID, string skinColorID, string gender)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "characterFaceStyleID", faceStyleID },
                    { "characterHairColorID", hairColorID },
                    { "characterEyeColorID", eyeColorID },
                    { "characterSkinColorID", skinColorID },
                    { "characterGender", gender },
                    { "shopViewCount", shopViewCount }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("characterCustomized", parameters);
            });
        }

        public void LogNPCLevelUp(NPC npc, string lootBoxID)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "npcID", npc.ID },
                    { "lootBoxID", lootBoxID },
                    { "pvpRank", CurrentPlayer.Profile.GetPVPRank().Rank }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("npcLevelUp", parameters);
            });
        }

        public void LogEquipmentPreview(GameDataEquipment previewEquipment, EquipmentPreset avatarEquipmentPreset, FPSCollector fpsCollector)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { HopeAnalyticsParams.GetEquipIDKey(string.Empty).ToLowerFirstCharacter(), previewEquipment.ID },
                    { "averageFPS", fpsCollector.Average },
                    { "maxFPS", fpsCollector.Max },
                    { "minFPS", fpsCollector.Min }
                };

                // Reports every other worn item next to the previewed one, each under a key built
                // from its slot's part name; Dictionary.Add throws if two items resolve to the
                // same key.
                foreach (var playerEquipment in avatarEquipmentPreset.GetPlayerEquipments())
                {
                    var slotID = playerEquipment.GetSlotType();
                    // The slot the previewed item occupies is skipped, so the item it would
                    // replace is not reported in addition to the preview.
                    if (slotID == previewEquipment.SlotID)
                        continue;

                    var type = HopeAnalyticsParams.GetEquipPartName(playerEquipment.GetSlotType());
                    parameters.Add(HopeAnalyticsParams.GetEquipIDKey(type).ToLowerFirstCharacter(), playerEquipment.GameDataID);
                }

                Singleton<AnalyticsManager>.Instance.LogEvent("equipmentPreview", parameters);
            });
        }

        public void LogCardPreview(string previewCardID, EquipmentPreset avatarEquipmentPreset, FPSCollector fpsCollector)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "cardID", previewCardID },
                    { "averageFPS", fpsCollector.Average },
                    { "maxFPS", fpsCollector.Max },
                    { "minFPS", fpsCollector.Min }
                };

                // Unlike the equipment preview, no slot is skipped here, because a card does not
                // occupy an equipment slot.
                foreach (var playerEquipment in avatarEquipmentPreset.GetPlayerEquipments())
                {
                    var type = HopeAnalyticsParams.GetEquipPartName(playerEquipment.GetSlotType());
                    parameters.Add(HopeAnalyticsParams.GetEquipIDKey(type).ToLowerFirstCharacter(), playerEquipment.GameDataID);
                }

                Singleton<AnalyticsManager>.Instance.LogEvent("cardPreview", parameters);
            });
        }

        public void LogBuyDailyOfferEquipment(PlayerEquipment equipment, long softCurrencyCost)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { HopeAnalyticsParams.GetEquipIDKey(string.Empty).ToLowerFirstCharacter(), equipment.GameDataID },
                    { HopeAnalyticsParams.GetEquipSlotKey(string.Empty).ToLowerFirstCharacter(), equipment.GetSlotType().ToString().ToUpperInvariant() },
                    { HopeAnalyticsParams.GetEquipStatKey(string.Empty).ToLowerFirstCharacter(), equipment.Stats },
                    { HopeAnalyticsParams.GetEquipLevelKey(string.Empty).ToLowerFirstCharacter(), equipment.Level },
                    { "softCurrencyCost", softCurrencyCost },
                    { "shopViewCount", shopViewCount },
                    { "isPaidSession", isPaidSession }
                };

                // Only the first key of Perks is sent, and nothing at all when Perks is null or
                // empty.
                if (equipment.Perks != null && equipment.Perks.Count > 0)
                {
                    var perkID = equipment.Perks.Keys.First();
                    parameters.Add(HopeAnalyticsParams.GetEquipPerkKey(string.Empty).ToLowerFirstCharacter(), perkID);
                }

                Singleton<AnalyticsManager>.Instance.LogEvent("buyDailyOfferEquipment", parameters);
            });
        }

        public void LogBuyDailyOfferCard(PlayerCard purchaseCard, long softCurrencyCost, bool newCard, int purchaseAmount)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "cardID", purchaseCard.GameDataID },
                    { "cardAmount", purchaseAmount },
                    { "cardDuplicateAmount", purchaseCard.Amount },
                    { "softCurrencyCost", softCurrencyCost },
                    { "isNewCard", newCard },
                    { "shopViewCount", shopViewCount },
                    { "isPaidSession", isPaidSession }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("buyDailyOfferCard", parameters);
            });
        }

        public void LogPreviewEmote(string emoteID, EquipmentPreset avatarEquipmentPreset, FPSCollector fpsCollector)
        {
            SafeInvoke.Invoke(() =>
            {
                // A null result means the player does not own the emote; ownership and equipped
                // state are both derived from it, and equipped is false whenever it is not owned.
                PlayerEmote emote = CurrentPlayer.EmoteManager.Inventory.GetEmote(emoteID);

                var parameters = new Dictionary<string, object>
                {
                    { "emoteID", emoteID },
                    { "isEmoteOwned",emote != null },
                    { "isEmoteEquipped", emote != null && emote.IsActive },
                    { "averageFPS", fpsCollector.Average },
                    { "maxFPS", fpsCollector.Max },
                    { "minFPS", fpsCollector.Min }
                };

                // Adds every equipped item, keyed by slot part name, so the emote preview is
                // recorded with the avatar's full outfit.
                foreach (var playerEquipment in avatarEquipmentPreset.GetPlayerEquipments())
                {
                    var type = HopeAnalyticsParams.GetEquipPartName(playerEquipment.GetSlotType());
                    parameters.Add(HopeAnalyticsParams.GetEquipIDKey(type).ToLowerFirstCharacter(), playerEquipment.GameDataID);
                }

                Singleton<AnalyticsManager>.Instance.LogEvent("emotePreview", parameters);
            });
        }

        public void LogBuyEmote(string emoteID, long hardCurrencyCost)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "emoteID", emoteID },
                    { "hardCurrencyCost", hardCurrencyCost },
                    { "previewCount", cache.GetEmotePreviewCount(emoteID) },
                    { "isPaidSession", isPaidSession },
                    { "shopViewCount", shopViewCount }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("buyEmote", parameters);
            });
        }

        public void LogBuyLootBox(GameDataLootbox gamedata, long amount, long hardCurrencyCost)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "lootBoxID", gamedata.Id },
                    { "lootBoxCategory", gamedata.Category.Value },
                    { "lootBoxAmount", amount },
                    { "hardCurrencyCost", hardCurrencyCost },
                    { "shopViewCount", shopViewCount },
                    { "isPaidSession", isPaidSession }
                };

                Singleton<AnalyticsManager>.Instance.LogEvent("buyLootBox", parameters);
            });
        }

        public void LogBuySoftCurrency(string productID, long rewardSoftCurrencyAmount, long hardCurrencyCost, bool isFirstTime)
        {
            SafeInvoke.Invoke(() =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "productID", productID },
                    { "softCurrencyChange", rewardSoftCurrencyAmount },
                    { "hardCurrencyCost", hardCurrencyCost },
                    { "isFirstTime", isFirstTime },
                    { "shopViewCount", shopViewCount },
                    { "isPaidSession", isPaidSession }
                };
                Singleton<AnalyticsManager>.Instance.LogEvent("buySoftCurrency", parameters);
            });
        }

        public void LogBuyHardCurrency(GameProduct product, bool isFirstTime)
        {
            SafeInvoke.Invoke(() =>
            {
                // The product payload is JSON that must deserialize into ProductReward; if parsing
                // fails, nothing is logged and isPaidSession stays unchanged.
                var reward = JsonConvert.DeserializeObject<ProductReward>(product.Payload);
                var parameters = CreateIAPTransactionParameters(product, isFirstTime, isSpecialOffer: false);
                // The first-time extra is added only on a first purchase; for example, 500 hard
                // currency with a 100 extra gives 600 the first time and 500 afterwards.
                long hardCurrencyReward = reward.HardCurrency + (isFirstTime ? reward.FirstTimeExtra : 0);
                SetHardCurrencyReceived(parameters, hardCurrencyReward);

                Singleton<AnalyticsManager>.Instance.LogEvent("transaction", parameters);
                // Set after logging, so this transaction still carries the earlier isPaidSession
                // value.
                isPaidSession = true;
            });
        }

        public void LogBuySpecialPackage(GameProduct product, bool isFirstTime)
        {
            SafeInvoke.Invoke(() =>
            {
                var reward = JsonConvert.DeserializeObject<PromotionPayloadItem>(product.Payload);
                var parameters = CreateIAPTransactionParameters(product, isFirstTime, isSpecialOffer: true);
                parameters.Add("rewardID", reward.RewardID);

                // With nullable operands the sum is null if either part is null, and a null or
                // non-positive total adds no hard currency to the event.
                var hardCurrencyReward = reward.HardCurrency + (isFirstTime ? reward.FirstTimeExtra : 0);
                if(hardCurrencyReward != null && hardCurrencyReward > 0)
                {
                    SetHardCurrencyReceived(parameters, hardCurrencyReward.Value);
                }

                // Soft currency is reported only when the payload includes it, so a package can
                // record hard currency, soft currency, both or neither.
                if(reward.SoftCurrency != null)
                {
                    SetSoftCurrencyReceived(parameters, reward.SoftCurrency.Value);
                }

                Singleton<AnalyticsManager>.Instance.LogEvent("transaction", parameters);
                isPaidSession = true;
            });
        }

        /// <summary>
        /// Builds the common parameters for a real-money purchase event; isPaidSession and
        /// shopViewCount are copied at this point, and the real-money spend is added under
        /// productsSpent and realCurrencyCost.
        /// </summary>
        Dictionary<string, object> CreateIAPTransactionParameters(GameProduct product, bool isFirstTime, bool isSpecialOffer)
        {
            var parameters = new Dictionary<string, object>
            {
                { "productID", product.ProductID },
                { "storeProductID", product.GetStoreProductID() },
                { "isFirstTime", isFirstTime },
                { "isSpecialOffer", isSpecialOffer },
                { "transactionName", product.ProductID },
                { "transactionType", "PURCHASE" },
                { "shopViewCount", shopViewCount },
                { "isPaidSession", isPaidSession }
            };

            // Reads the store product's currency code and localized price, so product.StoreProduct
            // and its metadata must be present.
            SetTransactionRealCurrencySpent(parameters, product.StoreProduct.metadata.isoCurrencyCode, product.StoreProduct.metadata.localizedPrice);

            return parameters;
        }

        /// <summary>
        /// Adds the amount twice: once as a nested virtual-currency entry and once as the flat
        /// hardCurrencyChange value.
        /// </summary>
        void SetHardCurrencyReceived(Dictionary<string, object> parameters, long currencyReceived)
        {
            AddVirtualCurrencyReceived(parameters, "hardCurrency", "PREMIUM", currencyReceived);
            parameters.Add("hardCurrencyChange", currencyReceived);
        }


        void SetSoftCurrencyReceived(Dictionary<string, object> parameters, long currencyReceived)
        {
            AddVirtualCurrencyReceived(parameters, "softCurrency", "GRIND", currencyReceived);
            parameters.Add("softCurrencyChange", currencyReceived);
        }

        /// <summary>
        /// Appends one entry to parameters["productsReceived"]["virtualCurrencies"], creating both
        /// levels on first use; calling this for hard and then soft currency therefore leaves two
        /// entries in the same list.
        /// </summary>
        void AddVirtualCurrencyReceived(Dictionary<string, object> parameters, string currencyName, string currencyType, long amount)
        {
            var productsReceived = this.GetComplexParameter<Dictionary<string, object>>(parameters, "productsReceived");
            var productsReceivedVirtualCurrency = this.GetComplexParameter<List<Dictionary<string, object>>>(productsReceived, "virtualCurrencies");

            var virtualCurrency = new Dictionary<string, object>
            {
                { "virtualCurrencyName", currencyName },
                { "virtualCurrencyType", currencyType },
                { "virtualCurrencyAmount", amount },
            };
            productsReceivedVirtualCurrency.Add(new Dictionary<string, object>
            {
                { "virtualCurrency", virtualCurrency },
            });
        }

        /// <summary>
        /// Returns the value stored under key, or creates a new T and stores it; if an existing
        /// value is not a T, the as cast returns null.
        /// </summary>
        T GetComplexParameter<T>(Dictionary<string, object> parameters, string key) where T : class, new()
        {
            T productsReceived;
            object tmp;

            if (parameters.TryGetValue(key, out tmp))
            {
                productsReceived = tmp as T;
            }
            else
            {
                productsReceived = new T();
                parameters.Add(key, productsReceived);
            }

            return productsReceived;
        }

        void SetTransactionRealCurrencySpent(Dictionary<string, object> parameters, string currencyType, decimal value)
        {
            // The converted amount goes into the nested realCurrency entry, and the unconverted
            // localized price is stored under realCurrencyCost.
            var realCurrencyCost = Product.ConvertCurrency(currencyType, value);

            var realCurrencySpent = new Dictionary<string, object>
            {
                { "realCurrency",
                    new Dictionary<string, object>
                    {
                        { "realCurrencyAmount", realCurrencyCost },
                        { "realCurrencyType", currencyType }
                    }
                }
            };
            // Dictionary.Add throws if productsSpent already exists, so this must run only once
            // per parameters dictionary, as CreateIAPTransactionParameters does.
            parameters.Add("productsSpent", realCurrencySpent);

            parameters.Add("realCurrencyCost", value);
        }

        void OnUserDataChanged()
        {
            SafeInvoke.Invoke(() =>
            {
                var hopeUser = CurrentPlayer.Profile;
                // Logs only increases: with a cached value of 120 and a profile value of 150, it
                // logs 30 and stores 150. A profile value that is lower or equal logs nothing and
                // leaves the cache as it is.
                if (cache.Data.NPCBlacksmithXP < hopeUser.BlacksmithNpcXp)
                {
                    var xpGained = hopeUser.BlacksmithNpcXp - cache.Data.NPCBlacksmithXP;
                    LogNPCGainXP(NPC.Blacksmith, xpGained);
                    cache.Data.NPCBlacksmithXP = hopeUser.BlacksmithNpcXp;
                    // Saving right after each update keeps the same gain from being logged again
                    // when the next data change arrives.
                    cache.Save();
                }

                if (cache.Data.NPCWeaponMasterXP < hopeUser.WeaponMasterNpcXp)
                {
                    var xpGained = hopeUser.WeaponMasterNpcXp - cache.Data.NPCWeaponMasterXP;
                    LogNPCGainXP(NPC.WeaponMaster, xpGained);
                    cache.Data.NPCWeaponMasterXP = hopeUser.WeaponMasterNpcXp;
                    cache.Save();
                }
            });
        }

        /// <summary>
        /// Has no SafeInvoke wrapper of its own, and is called only from inside OnUserDataChanged's
        /// wrapper.
        /// </summary>
        void LogNPCGainXP(NPC npc, int xpGained)
        {
            var parameters = new Dictionary<string, object>
            {
                { "npcID", npc.ID },
                { "npcXPGainedFromAction", xpGained }
            };

            Singleton<AnalyticsManager>.Instance.LogEvent("npcGainXP", parameters);
        }
    }
}
