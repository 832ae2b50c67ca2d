namespace TaltaTix.Analytics
{
    /// <summary>
    /// Chooses which analytics services receive an event.
    /// </summary>
    public abstract class AnalyticsGroupFilterBase
    {
        public abstract AnalyticsType GetGroups(string eventName);
    }
}
