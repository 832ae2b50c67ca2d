/*
 * A string-backed enumeration of news categories. Each static instance wraps the string passed to
 * the base type. The private constructor keeps outside code from creating values beyond the seven
 * static readonly fields declared here.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.News
{
    public class NewsType : TAStringEnum<NewsType>
    {
        private NewsType(string value) : base(value)
        {
        }

        public static readonly NewsType Maintenance = new NewsType("maintenance");
        public static readonly NewsType MajorGameUpdate = new NewsType("major_update");
        public static readonly NewsType FeatureUpdate = new NewsType("feature_update");
        public static readonly NewsType MinorGameUpdate = new NewsType("minor_update");
        public static readonly NewsType TournamentSchedule = new NewsType("tournament_schedule");
        public static readonly NewsType TournamentEnded = new NewsType("tournament_end");
        public static readonly NewsType SaleEvent = new NewsType("sale_event");
    }
}
