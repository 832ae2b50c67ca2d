/*
 * One inventory-slot upgrade row read from JSON: the slot value, its hard-currency price as a
 * long, and how many slots it adds.
 */
using Newtonsoft.Json;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataInventorySlot
    {
        //Data
        [JsonProperty("inventory_slot")]            public int InventorySlot { get; private set; }
        [JsonProperty("hard_currency_upgrade_price")]            public long HardCurrencyUpgradePrice { get; private set; }
        [JsonProperty("added_slot")]                               public int AddedSlot { get; private set; }
    }
}
