/*
 * Represents one color swatch button in the badge color picker. It holds a badge game-data entry,
 * shows that entry's sprite, and toggles a selection marker object; it starts deselected in Awake.
 */
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClanBadgeSelectDialogColor : HopeButton
    {
        [SerializeField]
        private Image colorSprite;

        [SerializeField]
        private GameObject selected;

        public bool IsSelected { get; private set; }

        public GameDataClanBadge Data { get; private set; }
        protected override void Awake()
        {
            base.Awake();
            SetSelected(false);
        }

        public void SetSelected(bool value)
        {
            selected.SetActive(value);
        }

        public void SetData(GameDataClanBadge data)
        {
            Data = data;
            // The swatch image comes from the data, so SetData must run before the swatch shows
            // the right color.
            colorSprite.sprite = data.GetSprite();
        }
    }
}
