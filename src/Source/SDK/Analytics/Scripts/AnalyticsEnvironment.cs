/*
 * The two analytics environments: development and production.
 */
namespace TaltaTix.Analytics
{
    public enum AnalyticsEnvironment
    {
        Development,
        Production
    }
}
