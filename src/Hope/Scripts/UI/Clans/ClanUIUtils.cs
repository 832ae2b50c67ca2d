/*
 * Closes every open dialog tagged "Clan", the tag ClanBaseDialog applies by default.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using Dialog;
    using Utilities;

    public static class ClanUIUtils
    {
        public static void CloseAllClanDialogs()
        {
            DialogManager.Instance.CloseAllByTag("Clan");
        }
    }
}
