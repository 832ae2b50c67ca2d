/*
 * String enum of battle kinds sent to analytics; its private constructor limits it to the four
 * members below, and FromGameplayBattleType maps the gameplay enum onto them.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics.AnalyticsEnum
{
    // The kind of battle as analytics reports it.
    public class BattleType : TAStringEnum<BattleType>
    {
        public static readonly BattleType Normal = new BattleType("NORMAL");
        public static readonly BattleType Tournament = new BattleType("TOURNAMENT");
        public static readonly BattleType Friendly = new BattleType("FRIENDLY");
        public static readonly BattleType Singleplayer = new BattleType("SINGLEPLAYER");

        private BattleType(string value) : base(value)
        {
        }

        /// <summary>
        /// The gameplay enum is named through Battle. because this class has the same name; any
        /// kind not listed below is reported as Normal.
        /// </summary>
        public static BattleType FromGameplayBattleType(Battle.BattleType type)
        {
            switch (type)
            {
                case Battle.BattleType.TournamentPVP:
                    return Tournament;
                case Battle.BattleType.FriendlyPVP:
                    return Friendly;
                case Battle.BattleType.Singleplayer:
                    return Singleplayer;
                default:
                    return Normal;
            }
        }
    }
}
