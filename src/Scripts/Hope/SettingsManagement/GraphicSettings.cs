/*
 * Names three graphics quality tiers, numbered 0 for Low up to 2 for High.
 */
namespace TaltaTix.Hope.SettingsManagement
{
    public enum GraphicSettings
    {
        Low,
        Medium,
        High
    }
}
