/*
 * Holds one row of an NPC level table, read from JSON by Newtonsoft.
 */
using Newtonsoft.Json;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataNpcLevel
    {
        [JsonProperty("npc_level")]
        public long Level { get; private set; }

        [JsonProperty("xp_required")]
        public long RequiredXp { get; private set; }
    }
}
