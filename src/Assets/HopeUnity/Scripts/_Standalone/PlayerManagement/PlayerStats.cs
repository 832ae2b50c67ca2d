/*
 * A set of three fixed-point combat stats used for player stat arithmetic. The fields are
 * readonly, and every operator and Floor returns a new instance instead of changing an operand, so
 * the shared Zero and One instances keep their values.
 */
using Newtonsoft.Json;
using TrueSync;

namespace TaltaTix.Hope.PlayerManagement
{
    public class PlayerStats
    {
        [JsonProperty]
        public readonly FP MaxHP;

        [JsonProperty]
        public readonly FP ATK;

        [JsonProperty]
        public readonly FP DEF;

        public static readonly PlayerStats Zero = new PlayerStats(FP.Zero, FP.Zero, FP.Zero);
        public static readonly PlayerStats One = new PlayerStats(FP.One, FP.One, FP.One);

        /// <summary>
        /// Leaves all three stats at their default FP value.
        /// </summary>
        public PlayerStats()
        {

        }

        public PlayerStats(FP maxHP, FP atk, FP def)
        {
            MaxHP = maxHP;
            ATK = atk;
            DEF = def;
        }

        public override string ToString()
        {
            return $"MaxHP: {MaxHP}, ATK: {ATK}, DEF: {DEF}";
        }

        public static PlayerStats operator +(PlayerStats stats1, PlayerStats stats2)
        {
            return new PlayerStats(stats1.MaxHP + stats2.MaxHP, stats1.ATK + stats2.ATK, stats1.DEF + stats2.DEF);
        }

        public static PlayerStats operator *(PlayerStats stats1, FP multiplier)
        {
            return new PlayerStats(stats1.MaxHP * multiplier, stats1.ATK * multiplier, stats1.DEF * multiplier);
        }

        /// <summary>
        /// Component-wise product; for example, (100, 10, 5) * (2, 1, 0) gives (200, 10, 0). One
        /// acts as the identity.
        /// </summary>
        public static PlayerStats operator *(PlayerStats stats1, PlayerStats stats2)
        {
            return new PlayerStats(stats1.MaxHP * stats2.MaxHP, stats1.ATK * stats2.ATK, stats1.DEF * stats2.DEF);
        }

        /// <summary>
        /// Rounds each stat down separately; for example, (10.7, 3.2, 0.9) becomes (10, 3, 0).
        /// </summary>
        public PlayerStats Floor()
        {
            return new PlayerStats(FP.Floor(MaxHP), FP.Floor(ATK), FP.Floor(DEF));
        }
    }
}
