namespace TaltaTix.Hope.UI.Clans
{
    using UnityEngine;

    using Hope.Clans;

    /// <summary>
    /// Base for clan dialog tabs. Activation hooks do nothing unless a subclass overrides them.
    /// </summary>
    public class BaseClanTab : MonoBehaviour
    {
        protected Clan clan;
        protected ClanDialogTabController clanDialogTabController;
        protected bool isInitialized;

        public virtual void OnTabActivated()
        {
        }

        public virtual void OnTabDeactivated()
        {
        }
    }
}
