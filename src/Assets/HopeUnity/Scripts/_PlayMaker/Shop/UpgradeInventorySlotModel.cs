/*
 * Response payload for the inventory slot upgrade action, carrying the updated user read from the
 * "user" JSON field.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Shop
{
    public class UpgradeInventorySlotModel : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }
    }
}
