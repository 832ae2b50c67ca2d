/*
 * Each service names its AnalyticsType flag, the same kind of flags that AnalyticsGroupFilterBase
 * returns for an event.
 */
using System.Collections.Generic;

namespace TaltaTix.Analytics
{
    /// <summary>
    /// One analytics service the game reports to.
    /// </summary>
    public abstract class AnalyticsBase
    {
        public abstract AnalyticsType GetAnalyticsType();

        public abstract void Initialize(AnalyticsSettings settings);

        public abstract void LogAppLaunch();

        /// <summary>
        /// eventData maps parameter names to values, such as the dictionaries
        /// AnalyticsBattlePlayerHelper fills.
        /// </summary>
        public abstract void LogEvent(string eventName, Dictionary<string, object> eventData);

        public abstract void SetUserAttribute(AnalyticsUserAttribute userAttribute);
    }
}
