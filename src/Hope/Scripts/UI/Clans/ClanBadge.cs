/*
 * Shows a clan's crest and color as a clickable badge, with a separate marker for the selected
 * state. SetData takes both sprites from the badge data and shows the crest, SetDefaultBadge swaps
 * in the no-clan background and hides the crest, and SetSelected toggles the marker.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using Hope.Clans;
    using Hope.UI.Common;
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.Utilities.Inspector;

    public class ClanBadge : HopeButton
    {
        [SerializeField, NotNull]
        private Image badgeImage;

        [SerializeField, NotNull]
        private Image background;

        [SerializeField, NotNull]
        private Sprite defaultNoClanBG;

        [SerializeField, NotNull]
        private GameObject selected;

        public bool IsSelected { get; private set; }

        public ClanBadgeData Data { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            // Runs after base setup, so each new badge starts with the marker hidden and
            // IsSelected false.
            this.SetSelected(false);
        }

        public void SetData(ClanBadgeData data)
        {
            this.Data = data;

            this.badgeImage.sprite = data.GetBadgeCrestGameData().GetSprite();
            this.background.sprite = data.GetBadgeColorGameData().GetSprite();

            // Reactivating the crest undoes SetDefaultBadge, so a reused badge shows its crest
            // again.
            this.badgeImage.gameObject.SetActive(true);
        }

        public void SetSelected(bool value)
        {
            if (this.selected == null)
            {
                // Without a marker object the whole call is skipped, so IsSelected keeps its old
                // value.
                return;
            }

            this.IsSelected = value;

            this.selected.SetActive(this.IsSelected);
        }

        public void SetDefaultBadge()
        {
            this.background.sprite = this.defaultNoClanBG;
            this.badgeImage.gameObject.SetActive(false);
        }
    }
}
