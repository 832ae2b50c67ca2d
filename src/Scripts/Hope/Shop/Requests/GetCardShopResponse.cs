/*
 * Reply models for the card shop. They hold the list of offered cards, each with its item_id and
 * bought flag, plus a time_remaining value, all filled from JSON through private setters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.Shop.Requests
{
    public class GetCardShopResponse : ResponseData
    {
        [JsonProperty("cards")]
        public List<SkillShopCardItem> CardItems { get; private set; }

        [JsonProperty("time_remaining")]
        public long TimeRemaining { get; private set; }
    }

    public class SkillShopCardItem
    {
        [JsonProperty("item_id")]
        public string CardID { get; private set; }

        [JsonProperty("bought")]
        public bool Bought{ get; private set; }
    }
}
