/*
 * Checks that player stats read from raw fixed-point JSON, combine through their + and *
 * operators, and serialize back to the same raw numbers.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Utilities;
using TrueSync;
using Xunit;

namespace Hope.Tests
{
    // MainLoader makes FPJsonConverter global: game data carries fixed-point numbers as raw 32.32 values.
    public class FixedPointTests
    {
        /// <summary>
        /// The converter is passed on each call, so the test needs no global setup.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new FPJsonConverter() } };

        [Fact]
        public void PlayerStatsAreReadFromRawValuesAndAdded()
        {
            string json = "{\"MaxHP\":429496729600,\"ATK\":64424509440,\"DEF\":6442450944}";

            PlayerStats stats = JsonConvert.DeserializeObject<PlayerStats>(json, Settings);
            // stats + stats × ½ is 1.5 times each stat: raw 429496729600 is 100 × 2^32, so MaxHP
            // comes out as 150.
            PlayerStats total = stats + stats * FP.Half;

            Assert.Equal(150, total.MaxHP.AsInt());
            Assert.Equal(22.5f, total.ATK.AsFloat());
            Assert.Equal(FP.FromRaw(6442450944L * 3 / 2), total.DEF);
            Assert.Equal("{\"MaxHP\":429496729600,\"ATK\":64424509440,\"DEF\":6442450944}", JsonConvert.SerializeObject(stats, Settings));
        }
    }
}
