/*
 * Shows a clan's name, badge and online member count. From Init until the dialog is destroyed, it
 * keeps them current by handling the Clan's data and online-status events.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using Hope.Clans;
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    public class ClanInfoBaseDialog : ClanBaseDialog
    {
        [SerializeField]
        private Text clanName;

        [SerializeField, NotNull]
        private PrefabPlaceholder clanBadgePlaceholder;

        [SerializeField]
        protected OnlineStatusPanel onlinePanel;

        protected Clan Clan { get; private set; }

        private ClanBadge clanBadge;

        public virtual void Init(Clan clan)
        {
            this.Clan = clan;

            // Clan is assigned first because both refresh methods read it; the UI is filled once
            // here, and the events below only cover later changes.
            this.UpdateClanInfo();
            this.OnOnlineStatusChanged();
            clan.OnlineStatusChanged += this.OnOnlineStatusChanged;
            clan.ClanDataUpdated += this.UpdateClanInfo;
        }

        protected virtual void UpdateClanInfo()
        {
            // The badge is created on the first refresh and reused each time ClanDataUpdated fires
            // again.
            if (this.clanBadge == null)
            {
                this.clanBadge = this.clanBadgePlaceholder.Instantiate<ClanBadge>();
                (this.clanBadge.transform as RectTransform).CenterAnchors();
            }

            this.clanName.text = this.Clan.Data.Name;
            this.clanBadge.SetData(this.Clan.Data.Badge);
        }

        protected virtual void OnOnlineStatusChanged()
        {
            this.onlinePanel.UpdateOnlineStatus(this.Clan.GetOnlinePlayersCount(), this.Clan.Members.Count);
        }

        protected virtual void OnDestroy()
        {
            this.Clan.OnlineStatusChanged -= this.OnOnlineStatusChanged;
            this.Clan.ClanDataUpdated -= this.UpdateClanInfo;
        }
    }
}
