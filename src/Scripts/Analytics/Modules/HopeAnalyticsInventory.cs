/*
 * Builds and sends analytics events for inventory, preset, emote, card-upgrade, equipment-enhance,
 * equipment-sell and inventory-expansion actions, each as a key/value dictionary passed to
 * AnalyticsManager.Instance.LogEvent inside a SafeInvoke.Invoke wrapper. Simple events are built
 * and sent in one call. Card upgrade, equipment enhance and equipment sell are split into a
 * Prepare call made before the action and a Log call made after it. Both calls of a pair share the
 * tempParams field, so the "after" values can be compared with the snapshot taken before. Private
 * helpers add per-rarity counts, equipment details and equipped-item IDs under keys produced by
 * HopeAnalyticsParams and lower-cased on the first character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Analytics;
using TaltaTix.Dialog;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Utilities;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Analytics.Modules
{
    /// <summary>
    /// Each public method wraps its work in SafeInvoke.Invoke and builds a new dictionary, except
    /// the Prepare/Log pairs, which share tempParams.
    /// </summary>
    public class HopeAnalyticsInventory : BaseHopeAnalyticsModule
    {
        /// <summary>
        /// Caps how many enhance materials get their own detail keys in LogEquipmentEnhance;
        /// materials past the fifth are only counted.
        /// </summary>
        private const int maxLogMaterials = 5;
        /// <summary>
        /// Holds the snapshot taken by a Prepare method until the matching Log method adds to it
        /// and sends it. It is shared by all three Prepare/Log pairs, so a Log must follow its own
        /// Prepare with no other Prepare in between. Log methods add keys with Add, and a second
        /// Log after one Prepare would hit keys already present, which Dictionary.Add rejects with
        /// an exception.
        /// </summary>
        private Dictionary<string, object> tempParams;

        public HopeAnalyticsInventory() : base() { }

        public void LogInventoryOpen()
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "presetID", CurrentPlayer.Player.PresetManager.ActivePresetID },
                    { "inventorySize", CurrentPlayer.EquipmentManager.GetInventoryCapacity() },
                    { "equipmentCount", Player.Equipments.Count },
                    { "cardCount", Player.Cards.Count },
                    { "emoteCount", Player.Emotes.Count },
                };

                AnalyticsManager.Instance.LogEvent("inventoryOpen", parameters);
            });
        }

        public void LogInventoryClose(string nextDialogName)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "presetID", CurrentPlayer.Player.PresetManager.ActivePresetID },
                    { "equipmentCount", Player.Equipments.Count },
                    { "cardCount", Player.Cards.Count },
                    { "emoteCount", Player.Emotes.Count },
                    { "nextDialog", nextDialogName },
                };

                AnalyticsManager.Instance.LogEvent("inventoryClose", parameters);
            });
        }

        public void LogPresetSelect()
        {
            SafeInvoke.Invoke(() =>
            {
                int presetID = CurrentPlayer.Player.PresetManager.ActivePresetID;
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "presetID", presetID }
                };

                // Adds one equipped-item ID per slot from the active equipment preset, under keys
                // built from each slot's part name.
                AddEquipmentParam(parameters, EquipmentSlotType.Helmet);
                AddEquipmentParam(parameters, EquipmentSlotType.WaistArmor);
                AddEquipmentParam(parameters, EquipmentSlotType.ArmArmor);
                AddEquipmentParam(parameters, EquipmentSlotType.HipArmor);
                AddEquipmentParam(parameters, EquipmentSlotType.FootArmor);
                AddEquipmentParam(parameters, EquipmentSlotType.Weapon);

                CardPreset preset = CurrentPlayer.CardManager.GetPreset(presetID);

                // Card keys are indexed from 0, so a full deck uses indexes 0 through 7. A ninth
                // card triggers the assertion and stops the loop, and the cards logged so far are
                // kept.
                int i = 0;
                foreach (PlayerCard card in preset.Cards)
                {
                    if (i >= 8)
                    {
                        Debug.LogAssertion("Invalid Card Deck Size!");
                        break;
                    }

                    parameters.Add(HopeAnalyticsParams.GetCardIDKey(i).ToLowerFirstCharacter(), card.GameDataID);
                    i++;
                }

                AnalyticsManager.Instance.LogEvent("presetSelect", parameters);
            });
        }

        public void LogInventoryExpand(HopeUser oldUserData, int prevCapacity)
        {
            SafeInvoke.Invoke(() =>
            {
                // The cost is the drop in hard currency since the snapshot the caller passes in.
                // For example, 300 before and 200 now gives 100.
                long hardCurrencyCost = oldUserData.HardCurrency - Player.User.HardCurrency;
                // Compares the current equipment count with the capacity before expansion. For
                // example, 50 items with a previous capacity of 50 gives true.
                bool prevInventoryFull = Player.Equipments.Count >= prevCapacity;

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "hardCurrencyCost", hardCurrencyCost },
                    { "prevInventorySize", prevCapacity },
                    { "inventorySize", CurrentPlayer.EquipmentManager.GetInventoryCapacity() },
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "softCurrency", oldUserData.SoftCurrency },
                    { "prevHardCurrency", oldUserData.HardCurrency },
                    { "equipmentCount", Player.Equipments.Count },
                    { "prevInventoryFull", prevInventoryFull },
                };
                AddEquipmentCountByRarity(parameters);

                // Log expandSource
                ExpansionSource source = null;
                // The source is taken from the first matching dialog, checked in the order loot
                // box, shop, equipment dialog. If none is found, the assertion fires and the
                // inventoryExpandSource key is left out of the event.
                if (HasDialogOpened(typeof(BaseLootBoxDialog)))
                {
                    source = ExpansionSource.OpenLootBox;
                }
                else if (HasDialogOpened(typeof(ShopDialog)))
                {
                    source = ExpansionSource.BuyDailyOffer;
                }
                else if (HasDialogOpened(typeof(EquipmentDialog)))
                {
                    source = ExpansionSource.InventoryExpandButton;
                }
                else
                {
                    Debug.LogAssertion("Invalid inventory expansion source");
                }

                if (source != null)
                {
                    parameters.Add("inventoryExpandSource", source.Value);
                }

                AnalyticsManager.Instance.LogEvent("inventoryExpand", parameters);
            });
        }

        public void LogEmoteEquipChanged(PlayerEmote emote)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "emoteID", emote.GameDataID },
                };

                // The emote's IsActive state after the change chooses between the equip and
                // unequip event names.
                if (emote.IsActive)
                {
                    AnalyticsManager.Instance.LogEvent("emoteEquip", parameters);
                }
                else
                {
                    AnalyticsManager.Instance.LogEvent("emoteUnequip", parameters);
                }
            });
        }

        /// <summary>
        /// Must run before the upgrade is applied, because the currency values and the WeaponMaster
        /// level and XP recorded here are the "before" values that LogCardUpgrade subtracts from.
        /// </summary>
        public void PrepareCardUpgradeParams(PlayerCard playerCard)
        {
            SafeInvoke.Invoke(() =>
            {
                if (tempParams == null)
                {
                    tempParams = new Dictionary<string, object>();
                }
                else
                {
                    tempParams.Clear();
                }
                // The dictionary returned by CreatePlayerInfoParams replaces the field, and the
                // card-specific keys are then added to that result.
                tempParams = CreatePlayerInfoParams(tempParams);

                tempParams.Add("upgradedCardID", playerCard.GameDataID);
                tempParams.Add("upgradedCardDuplicatesBeforeUpgrading", playerCard.Amount);
                tempParams.Add("upgradedCardRarity", playerCard.GetItemRarity());
                tempParams.Add("cardCount", Player.Cards.Count);
                AddCardCountByRarity(tempParams);
                tempParams.Add("cardMaxCount", GetMaxLevelCardCount());

                tempParams.Add("prevSoftCurrency", Player.User.SoftCurrency);
                tempParams.Add("prevHardCurrency", Player.User.HardCurrency);

                tempParams.Add("equipmentCount", Player.Equipments.Count);
                AddEquipmentCountByRarity(tempParams);

                tempParams.Add("npcTitle", NPC.WeaponMaster.GetTitle());
                tempParams.Add("npcLevelBeforeAction", NPC.WeaponMaster.GetNPCData().Level);
                // The key temporarily holds the NPC's total XP before the action. LogCardUpgrade
                // overwrites it with the difference.
                tempParams.Add("npcXPGainedFromAction", NPC.WeaponMaster.GetNPCData().Exp);
            });
        }

        /// <summary>
        /// Requires PrepareCardUpgradeParams to have filled tempParams for this upgrade, since it
        /// reads prevSoftCurrency and npcXPGainedFromAction from it.
        /// </summary>
        public void LogCardUpgrade(PlayerCard playerCard)
        {
            SafeInvoke.Invoke(() =>
            {
                tempParams.Add("cardLevel", playerCard.Level);
                tempParams.Add("upgradedCardDuplicatesAfterUpgrading", playerCard.Amount);

                // The change is the current soft currency minus the snapshot. For example, 1000
                // before and 850 now gives -150.
                var softCurrencyChange = Player.User.SoftCurrency - Convert.ToInt64(tempParams["prevSoftCurrency"]);
                tempParams.Add("softCurrencyChange", softCurrencyChange);

                // Turns the stored XP total into the XP gained. For example, 120 before and 150
                // now gives 30, which is written back under the same key.
                int xpGain = NPC.WeaponMaster.GetNPCData().Exp - (int)tempParams["npcXPGainedFromAction"];
                tempParams["npcXPGainedFromAction"] = xpGain;
                tempParams.Add("npcLevelAfterAction", NPC.WeaponMaster.GetNPCData().Level);

                AnalyticsManager.Instance.LogEvent("cardUpgrade", tempParams);
            });
        }

        /// <summary>
        /// Records the equipment's stats and the Blacksmith's level and XP before enhancing, so
        /// LogEquipmentEnhance can report the differences.
        /// </summary>
        public void PrepareEquipmentEnhanceParams(PlayerEquipment equipment)
        {
            SafeInvoke.Invoke(() =>
            {
                if (tempParams == null)
                {
                    tempParams = new Dictionary<string, object>();
                }
                else
                {
                    tempParams.Clear();
                }

                tempParams.Add("equipOldStat", equipment.Stats);
                tempParams.Add("prevSoftCurrency", Player.User.SoftCurrency);
                tempParams.Add("prevHardCurrency", Player.User.HardCurrency);

                tempParams.Add("equipmentCount", Player.Equipments.Count);
                AddEquipmentCountByRarity(tempParams);

                tempParams.Add("cardCount", Player.Cards.Count);
                AddCardCountByRarity(tempParams);
                tempParams.Add("cardMaxCount", GetMaxLevelCardCount());

                tempParams.Add("npcTitle", NPC.Blacksmith.GetTitle());
                tempParams.Add("npcLevelBeforeAction", NPC.Blacksmith.GetNPCData().Level);
                tempParams.Add("npcXPGainedFromAction", NPC.Blacksmith.GetNPCData().Exp);
            });
        }

        /// <summary>
        /// Requires PrepareEquipmentEnhanceParams to have run first. The enhanced item is logged
        /// under unsuffixed keys, and each logged material under keys suffixed with its 1-based
        /// position.
        /// </summary>
        public void LogEquipmentEnhance(PlayerEquipment equipment, PlayerEquipment[] materials)
        {
            SafeInvoke.Invoke(() =>
            {
                var softCurrencyChange = Player.User.SoftCurrency - Convert.ToInt64(tempParams["prevSoftCurrency"]);
                int xpGain = NPC.Blacksmith.GetNPCData().Exp - (int)tempParams["npcXPGainedFromAction"];
                tempParams["npcXPGainedFromAction"] = xpGain;

                AddEquipmentInfo(tempParams, equipment, string.Empty);
                // With 7 materials, only materials 1 to 5 get detail keys, while materialCount
                // still reports 7.
                for (int i = 0; i < maxLogMaterials && i < materials.Length; i++)
                {
                    int key = (i + 1); // materials used for analytics starts at 1
                    AddEquipmentInfo(tempParams, materials[i], key.ToString());
                }
                tempParams.Add("materialCount", materials.Length);

                tempParams.Add("softCurrencyChange", softCurrencyChange);
                tempParams.Add("pvpRating", Player.User.PVPRating);
                tempParams.Add("userLevel", Player.User.Level);
                tempParams.Add("npcLevelAfterAction", NPC.Blacksmith.GetNPCData().Level);

                AnalyticsManager.Instance.LogEvent("equipmentEnhance", tempParams);
            });
        }

        /// <summary>
        /// Takes the currency and collection snapshot before a sale, with no item-specific keys, so
        /// LogEquipmentSell can compute the currency change.
        /// </summary>
        public void PrepareEquipmentSellParams()
        {
            SafeInvoke.Invoke(() =>
            {
                if (tempParams == null)
                {
                    tempParams = new Dictionary<string, object>();
                }
                else
                {
                    tempParams.Clear();
                }

                tempParams.Add("prevSoftCurrency", Player.User.SoftCurrency);
                tempParams.Add("prevHardCurrency", Player.User.HardCurrency);

                tempParams.Add("equipmentCount", Player.Equipments.Count);
                AddEquipmentCountByRarity(tempParams);

                tempParams.Add("cardCount", Player.Cards.Count);
                AddCardCountByRarity(tempParams);
                tempParams.Add("cardMaxCount", GetMaxLevelCardCount());
            });
        }

        public void LogEquipmentSell(PlayerEquipment equipment)
        {
            SafeInvoke.Invoke(() =>
            {
                // The expected 13 entries are the 5 fixed keys added by PrepareEquipmentSellParams
                // plus one count per rarity for equipment and for cards, which totals 13 when
                // Rarity.Members has four entries.
                Debug.Assert(tempParams != null && tempParams.Count == 13, "Invalid tempParams value");
                // The change is the current soft currency minus the snapshot. For example, 400
                // before and 520 after the sale gives 120.
                var softCurrencyChange = Player.User.SoftCurrency - (long)tempParams["prevSoftCurrency"];

                tempParams.Add("pvpRating", Player.User.PVPRating);
                tempParams.Add("userLevel", Player.User.Level);
                tempParams.Add("softCurrencyChange", softCurrencyChange);

                AddEquipmentInfo(tempParams, equipment, string.Empty);

                AnalyticsManager.Instance.LogEvent("equipmentSell", tempParams);
            });
        }

        /// <summary>
        /// The keyName is passed to every HopeAnalyticsParams key builder, so an empty name gives
        /// the main item's keys and "1" to "5" give the material keys. Rarity, slot and weapon type
        /// are sent in upper case.
        /// </summary>
        private void AddEquipmentInfo(Dictionary<string, object> parameters, PlayerEquipment equipment, string keyName)
        {
            parameters.Add(HopeAnalyticsParams.GetEquipIDKey(keyName).ToLowerFirstCharacter(), equipment.GameDataID);
            parameters.Add(HopeAnalyticsParams.GetEquipLevelKey(keyName).ToLowerFirstCharacter(), equipment.Level);
            parameters.Add(HopeAnalyticsParams.GetEquipRarityKey(keyName).ToLowerFirstCharacter(), equipment.GetItemRarity().Value.ToUpperInvariant());
            parameters.Add(HopeAnalyticsParams.GetEquipStatKey(keyName).ToLowerFirstCharacter(), equipment.Stats);
            parameters.Add(HopeAnalyticsParams.GetEquipSlotKey(keyName).ToLowerFirstCharacter(), equipment.GetSlotType().ToString().ToUpperInvariant());
            parameters.Add(HopeAnalyticsParams.GetEquipIsEnhanceKey(keyName).ToLowerFirstCharacter(), equipment.IsEnhanced);

            // Weapon type is only looked up and logged for items in the Weapon slot.
            if (equipment.GetSlotType() == EquipmentSlotType.Weapon)
            {
                // Log weapon type
                GameDataEquipmentWeapon weapon = equipment.GetGameData<GameDataEquipmentWeapon>();
                parameters.Add(HopeAnalyticsParams.GetEquipWeaponTypeKey(keyName).ToLowerFirstCharacter(), weapon.WeaponType.Value.ToUpperInvariant());
            }

            //Log perk
            if (equipment.Perks != null && equipment.Perks.Count > 0)
            {
                string firstPerk = equipment.Perks.Keys.First();
                parameters.Add(HopeAnalyticsParams.GetEquipPerkKey(keyName).ToLowerFirstCharacter(), firstPerk);
            }
        }

        /// <summary>
        /// Counts the player's cards for which IsMaximumLevel returns true.
        /// </summary>
        private int GetMaxLevelCardCount()
        {
            int maxLevelCardCount = 0;
            foreach (PlayerCard playerCard in Player.Cards)
            {
                if (playerCard.IsMaximumLevel())
                {
                    maxLevelCardCount++;
                }
            }

            return maxLevelCardCount;
        }

        private void AddEquipmentCountByRarity(Dictionary<string, object> parameters)
        {
            AddCountByRarity(parameters, Player.Equipments, HopeAnalyticsParams.GetEquipRarityCountKey);
        }

        private void AddCardCountByRarity(Dictionary<string, object> parameters)
        {
            AddCountByRarity(parameters, Player.Cards, HopeAnalyticsParams.GetCardRarityCountKey);
        }

        /// <summary>
        /// Every rarity in Rarity.Members is first given a zero count, so each rarity key is sent
        /// even when no item has that rarity. The keys are added in the order of Rarity.Members.
        /// </summary>
        private void AddCountByRarity<T>(Dictionary<string, object> parameters, IEnumerable<T> items, Func<Rarity, string> keyFunc) where T : IRewardable
        {
            Dictionary<Rarity, int> counts = new Dictionary<Rarity, int>();
            foreach (Rarity rarity in Rarity.Members)
            {
                counts[rarity] = 0;
            }

            foreach (T item in items)
            {
                counts[item.GetItemRarity()]++;
            }

            foreach (Rarity rarity in Rarity.Members)
            {
                parameters.Add(keyFunc(rarity).ToLowerFirstCharacter(), counts[rarity]);
            }
        }

        private bool HasDialogOpened(Type dialogType)
        {
            // A dialog counts as opened when the DialogManager lookup for its type returns a
            // non-null dialog.
            return DialogManager.Instance.GetDialogByType(dialogType, true) != null;
        }

        private void AddEquipmentParam(Dictionary<string, object> parameters, EquipmentSlotType slotType)
        {
            string partName = HopeAnalyticsParams.GetEquipPartName(slotType);
            // Reads the slot from the active equipment preset and logs that item's GameDataID
            // under the slot's part-name key.
            PlayerEquipment activeEquipment = CurrentPlayer.EquipmentManager.GetActivePreset().GetEquipmentBySlot(slotType);
            parameters.Add(HopeAnalyticsParams.GetEquipIDKey(partName).ToLowerFirstCharacter(), activeEquipment.GameDataID);
        }

        /// <summary>
        /// String-valued enum whose Value is the text sent as inventoryExpandSource.
        /// </summary>
        private class ExpansionSource : TAStringEnum<ExpansionSource> 
        {
            protected ExpansionSource(string value) : base(value) { }

            public static readonly ExpansionSource BuyDailyOffer = new ExpansionSource("BUY_DAILY_OFFER");
            public static readonly ExpansionSource OpenLootBox = new ExpansionSource("OPEN_LOOT_BOX");
            public static readonly ExpansionSource InventoryExpandButton = new ExpansionSource("INVENTORY_EXPAND_BUTTON");
        }
    }
}
