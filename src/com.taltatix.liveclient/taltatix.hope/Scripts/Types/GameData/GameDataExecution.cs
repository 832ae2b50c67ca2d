/*
 * Maps one weapon type and rarity pair, read from JSON, to the name of its execution animation.
 */
using Newtonsoft.Json;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataExecution
    {
        [JsonProperty("weapon")] public WeaponType WeaponType { get; private set; }

        [JsonProperty("rarity")] public Rarity Rarity { get; private set; }

        [JsonProperty("animation_name")] public string AnimationName { get; private set; }
    }
}
