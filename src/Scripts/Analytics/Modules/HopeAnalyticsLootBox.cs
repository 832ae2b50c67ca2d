/*
 * Builds analytics events for loot boxes: the open-now button, opening results, free daily boxes,
 * and card duplicates converted to soft currency. Opening a box counts the rewarded equipment and
 * cards by rarity and sums the soft currency from duplicate conversions. It logs one conversion
 * event per duplicate entry, and all of these are sent before the main lootBoxOpened event. As in
 * the other analytics modules, each event is a dictionary passed to
 * AnalyticsManager.Instance.LogEvent inside SafeInvoke.Invoke.
 */
using System.Collections.Generic;
using TaltaTix.Analytics;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.Modules
{
    public class HopeAnalyticsLootBox : BaseHopeAnalyticsModule
    {
        public HopeAnalyticsLootBox() : base() { }

        public void LogLootBoxOpenNowButton(PlayerLootBox lootBox)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "lootBoxID", lootBox.LootBoxGameDataID },
                    { "lootBoxPVPRank", lootBox.PVPRank }
                };

                AnalyticsManager.Instance.LogEvent("lootBoxOpenNow", parameters);
            });
        }

        /// <summary>
        /// Conversion events are sent from inside the loop over duplicates, so they reach
        /// AnalyticsManager before lootBoxOpened does.
        /// </summary>
        public void LogLootBoxOpened(PlayerLootBox lootBox, OpenLootBoxModel reward)
        {
            SafeInvoke.Invoke(() =>
            {
                // Log equipment count by rarity
                IEnumerable<IRewardable> equipments = reward.Equipments;
                // The counts come from GetItemsCountByRarity, which gives every rarity a zero
                // entry, so the later lookups by Legendary, Rare, Uncommon and Common find an
                // entry even when the reward has none of that kind.
                Dictionary<Rarity, int> equipmentCountByRarity = GetItemsCountByRarity(equipments);

                // Log card count by rarity
                IEnumerable<IRewardable> cards = reward.CardRewards;
                Dictionary<Rarity, int> cardCountByRarity = GetItemsCountByRarity(cards);
                
                // Soft currency
                long convertedSoftCurrency = 0;
                // With no duplicate list, the converted total stays 0 and no conversion event is
                // sent. With conversions of 40 and 60, the total is 100 and two conversion events
                // are sent.
                if (reward.SoftCurrencyDuplicates != null)
                {
                    foreach (LootBoxSoftCurrencyDuplicate conversion in reward.SoftCurrencyDuplicates)
                    {
                        convertedSoftCurrency += conversion.SoftCurrency;

                        // Conversion from cards to soft currency
                        LogConvertCardToSoftCurrency(lootBox, conversion);
                    }
                }

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "lootBoxID", lootBox.LootBoxGameDataID },
                    { "lootBoxPVPRank", lootBox.PVPRank },
                    { "lootBoxEquipLegendary", equipmentCountByRarity[Rarity.Legendary] },
                    { "lootBoxEquipRare", equipmentCountByRarity[Rarity.Rare] },
                    { "lootBoxEquipUncommon", equipmentCountByRarity[Rarity.Uncommon] },
                    { "lootBoxEquipCommon", equipmentCountByRarity[Rarity.Common] },
                    { "lootBoxCardLegendary", cardCountByRarity[Rarity.Legendary] },
                    { "lootBoxCardRare", cardCountByRarity[Rarity.Rare] },
                    { "lootBoxCardUncommon", cardCountByRarity[Rarity.Uncommon] },
                    { "lootBoxCardCommon", cardCountByRarity[Rarity.Common] },
                    { "softCurrencyChange", reward.SoftCurrency },
                    { "hardCurrencyChange", reward.HardCurrency },
                    { "lootBoxConvertedSoftCurrency", convertedSoftCurrency },
                };

                AnalyticsManager.Instance.LogEvent("lootBoxOpened", parameters);
            });            
        }

        public void LogFreeDailyLootBoxReceived(string lootBoxID)
        {
            SafeInvoke.Invoke(() =>
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "pvpRating", Player.User.PVPRating },
                    { "lootBoxID", lootBoxID },
                };

                AnalyticsManager.Instance.LogEvent("freeDailyLootBox", parameters);
            });
        }

        /// <summary>
        /// Looks up the converted card in the player's card inventory by its game-data ID, so the
        /// card level and max-level flag reflect the inventory at the time of logging.
        /// </summary>
        private void LogConvertCardToSoftCurrency(PlayerLootBox lootBox, LootBoxSoftCurrencyDuplicate conversion)
        {
            SafeInvoke.Invoke(() =>
            {
                // Prepare card stats
                PlayerCard card = CurrentPlayer.Player.CardManager.Inventory.GetCard(conversion.CardGameDataID);

                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "lootBoxPVPRank", lootBox.PVPRank },
                    { "pvpRank", Player.User.GetPVPRank().Rank },
                    { "pvpRating", Player.User.PVPRating },
                    { "userLevel", Player.User.Level },
                    { "cardID", card.GameDataID },
                    { "cardLevel", card.Level },
                    { "cardIsMaxLevel", card.IsMaximumLevel() },
                    { "lootBoxCardsConverted", conversion.CardAmountExceeded },
                };

                AnalyticsManager.Instance.LogEvent("cardConvertedToSoftCurrency", parameters);
            });
        }
        
        /// <summary>
        /// Seeds a zero count for every rarity before counting, and treats a null sequence as
        /// empty, so the result always has one entry per member of Rarity.Members.
        /// </summary>
        private Dictionary<Rarity, int> GetItemsCountByRarity(IEnumerable<IRewardable> items)
        {
            Dictionary<Rarity, int> countByRarity = new Dictionary<Rarity, int>();
            foreach (Rarity rarity in Rarity.Members)
            {
                countByRarity.Add(rarity, 0);
            }
            
            if (items != null)
            {
                foreach (IRewardable item in items)
                {
                    countByRarity[item.GetItemRarity()]++;
                }
            }

            return countByRarity;
        }
    }
}
