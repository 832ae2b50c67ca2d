/*
 * Builds a horizontal scrolling list of clan badge color toggles. Init reads the badge color codes
 * from game data, adds one toggle per code and shows both arrow buttons. Each toggle's DataChanged
 * is forwarded as ColorSelected with the color code. ForceSelectColor turns on the first toggle
 * whose data matches a given code. The base list gets its scroll view, arrows and prefab through
 * the overrides.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.UserAuthentication;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;
using System;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClanBadgeColorCustomization : HorizontalToggleList<string>
    {
        [SerializeField]
        [NotNull]
        private HopeButton leftArrowButton;

        [SerializeField]
        [NotNull]
        private HopeButton rightArrowButton;

        [SerializeField]
        [NotNull]
        private ScrollRect scrollRect;

        [SerializeField]
        [NotNull]
        private ClanBadgeColorItem prefab;

        /// <summary>
        /// These overrides pass the serialized references to HorizontalToggleList, which uses them
        /// to build and scroll the list.
        /// </summary>
        protected override ScrollRect scroll => scrollRect;

        protected override HopeButton leftButton => leftArrowButton;

        protected override HopeButton rightButton => rightArrowButton;

        protected override BaseTAToggleWithEvent<string> togglePrefab => prefab;

        public event Action<string> ColorSelected;

        public void Init()
        {
            var clanBadgeColors = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetClanBadgesColors();
            Debug.Assert(clanBadgeColors != null, "Something is wrong with clan bade color data");

            foreach (var color in GameAuthentication<PlayerData, GameData>.Instance.GameData.GetClanBadgesColors())
            {
                // The list stores BadgeColorCode strings, which ClanBadgeColorItem parses as hex
                // colors.
                AddElement(color.BadgeColorCode);
            }
            leftArrowButton.gameObject.SetActive(true);
            rightArrowButton.gameObject.SetActive(true);
        }

        public void ForceSelectColor(string colorCode)
        {
            // Stops at the first toggle whose data equals the code; if none matches, nothing
            // changes.
            foreach (var item in items)
            {
                if(item.Data == colorCode)
                {
                    item.isOn = true;
                    break;
                }
            }
        }

        protected override BaseTAToggleWithEvent<string> AddElement(string data)
        {
            // The `as` cast gives null if the base returns a toggle that is not a
            // ClanBadgeColorItem.
            ClanBadgeColorItem item = base.AddElement(data) as ClanBadgeColorItem;
            item.SetData(data);
            // Each toggle's change is passed on as ColorSelected with the toggle's color code.
            item.DataChanged += (color) => ColorSelected.Invoke(color);
            return item;
        }
    }
}
