/*
 * Extends the equipment row with a container flag and derives WeaponType from the inherited Type
 * string once Newtonsoft finishes reading, since WeaponType itself has no JSON key.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;
using TaltaTix.Hope.Utilities;
using TaltaTix.Utilities;
namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataEquipmentWeapon : GameDataEquipment
    {
        [JsonProperty("is_container")]
        public bool IsContainer { get; private set; }

        public WeaponType WeaponType { get; private set; }
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            WeaponType = TAStringEnum<WeaponType>.FromString(Type);
        }
    }
}
