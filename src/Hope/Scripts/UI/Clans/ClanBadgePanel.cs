/*
 * Shows a clan's badge and name together. The ClanBadge is created from a prefab placeholder the
 * first time data arrives, and every later update reuses it.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using Hope.Clans;
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    public class ClanBadgePanel : MonoBehaviour
    {
        [SerializeField, NotNull]
        private PrefabPlaceholder badgePlaceholder;

        [SerializeField]
        private Text nameLabel;

        private ClanBadge badge;

        public void SetData(ClanSearchResultData clanData)
        {
            this.SetData(clanData.Badge, clanData.Name);
        }

        public void SetData(ClanBadgeData badgeData, string clanName)
        {
            // The badge is instantiated once, so later calls only refresh its sprites instead of
            // spawning duplicates.
            if (this.badge == null)
            {
                this.badge = this.badgePlaceholder.Instantiate<ClanBadge>();
                (this.badge.transform as RectTransform).CenterAnchors();
            }

            this.badge.SetData(badgeData);
            this.nameLabel.text = clanName;
        }
    }
}
