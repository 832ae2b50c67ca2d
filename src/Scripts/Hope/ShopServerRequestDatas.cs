/*
 * Reply models for several shop and appearance actions, each a ResponseData mapped from JSON by
 * JsonProperty names. They cover the updated user after an appearance change, the emote shop list,
 * the equipment shop list with bought flags, and the results of emote and equipment purchases.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.Shop;
using TaltaTix.Localization;
using UnityEngine.Assertions;
using UnityEngine;

namespace TaltaTix.Hope.Shop
{
    public class ChangeAppearanceResult : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }
    }

    public class GetEmoteShopModel : ResponseData
    {
        /// <summary>
        /// Emote entries are bare ID strings, so unlike EquipmentShopItem they carry no bought
        /// flag.
        /// </summary>
        [JsonProperty("emote_shop_item")]
        public string[] EmoteShopItems { get; set; }

        [JsonProperty("time_remaining")]
        public long TimeRemaining { get; set; }
    }

    public class GetEquipmentShopModel : ResponseData
    {
        [JsonProperty("equipment_shop_items")]
        public EquipmentShopItem[] EquipmentShopItems { get; private set; }

        [JsonProperty("time_remaining")]
        public long TimeRemaining { get; private set; }
    }

    public class EquipmentShopItem
    {
        [JsonProperty("item_id")]
        public string ItemId { get; private set; }

        [JsonProperty("bought")]
        public bool Bought { get; private set; }
    }

    public class PurchaseEmoteModel : ResponseData
    {
        [JsonProperty("emote")]
        public PlayerEmote Emote { get; private set; }

        [JsonProperty("User")]
        public HopeUser User { get; private set; }

    }

    /// <summary>
    /// Pairs the bought equipment with the user state returned alongside it.
    /// </summary>
    public class PurchaseEquipmentModel : ResponseData
    {
        [JsonProperty("equipment")]
        public PlayerEquipment Equipment { get; private set; }

        [JsonProperty("user")]
        public HopeUser User { get; private set; }

    }



}
