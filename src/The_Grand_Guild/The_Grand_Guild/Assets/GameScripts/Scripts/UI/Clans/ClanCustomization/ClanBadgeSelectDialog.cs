/*
 * Shows a grid of clan badge crests that can be recolored and picked, then reports the chosen
 * badge data. Awake loads the crest and color data and builds one badge item per crest. Init
 * receives the caller's current badge, syncs the color picker and the grid to its color, and
 * highlights its crest. A color choice recolors every item and re-points the selection to the grid
 * item with the same crest. OK raises BadgeSelected with that badge's data and then closes.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using UA = TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.Clans
{
    public class ClanBadgeSelectDialog : ClanBaseDialog
    {
        public event Action<ClanBadgeData> BadgeSelected;

        [SerializeField, NotNull] private ClanBadge clanBadgePrefab;

        [SerializeField, NotNull] private RectTransform itemsContainer;

        [SerializeField, NotNull] private HopeButton okButton;

        [SerializeField, NotNull] private BackButton backButton;

        /// <summary>
        /// Grid items, one per crest, in the order of the crest data.
        /// </summary>
        private List<ClanBadge> clanBadges = new List<ClanBadge>();

        private List<GameDataClanBadge> clanBadgeCrestsData = new List<GameDataClanBadge>();

        private List<GameDataClanBadge> clanBadgeColorsData = new List<GameDataClanBadge>();

        private ClanBadge selectedClanBadge;

        /// <summary>
        /// Set to the first color's BadgeId in Awake, and later to color codes from OnColorSelected
        /// and SetClanBadgesColor.
        /// </summary>
        private string selectedColor;

        [SerializeField]
        private ClanBadgeColorCustomization clanBadgeColorCustomization;
        public void Init(ClanBadge clanBadge)
        {
            Debug.Assert(clanBadge != null, "Clan badge cannot be null");
            backButton.SetTargetSound(SoundIDs.CancelButton);
            okButton.SetTargetSound(SoundIDs.Confirm);
            this.selectedClanBadge = clanBadge;
            clanBadgeColorCustomization.Init();
            clanBadgeColorCustomization.ColorSelected += OnColorSelected;
            // Passing the badge's color ID takes the non-empty branch of SetClanBadgesColor. That
            // branch also moves the color picker to this color before recoloring the grid.
            SetClanBadgesColor(clanBadge.Data.BadgeColor);
            foreach (var item in clanBadges)
            {
                if (item.Data.BadgeCrest == selectedClanBadge.Data.BadgeCrest)
                {
                    OnClanBadgeSelected(clanBadge);
                    break;
                }
            }
        }

        private void OnColorSelected(string colorCode)
        {
            selectedColor = colorCode;
            SetClanBadgesColor();
        }

        private void Awake()
        {
            clanBadgeCrestsData = GameAuthentication<UA.PlayerData, UA.GameData>.Instance.GameData.GetClanBadgesCrests();
            clanBadgeColorsData = GameAuthentication<UA.PlayerData, UA.GameData>.Instance.GameData.GetClanBadgesColors();
            // Indexing [0] throws if the game data has no badge colors, so at least one color must
            // exist.
            selectedColor = clanBadgeColorsData[0].BadgeId;
            // Items are created after selectedColor is set, so each starts with the first color.
            foreach (var data in clanBadgeCrestsData)
            {
                CreateBadge(data);
            }
            okButton.ButtonClicked += OnOkButtonClick;
        }

        private void CreateBadge(GameDataClanBadge data)
        {
            ClanBadge clanBadgeItem = Instantiate(clanBadgePrefab);
            clanBadgeItem.gameObject.transform.SetParent(itemsContainer, false);
            clanBadgeItem.SetData(new ClanBadgeData(data.BadgeId, selectedColor));
            // The lambda captures this item, so each click selects its own badge.
            clanBadgeItem.ButtonClicked += () => { OnClanBadgeSelected(clanBadgeItem); };
            clanBadges.Add(clanBadgeItem);
        }

        /// <summary>
        /// Linear search from a color code to the matching BadgeId. On no match it returns an empty
        /// string and the debug assertion fires.
        /// </summary>
        private string GetClanBadgeColorID(string colorCode)
        {
            string badgeColorID = string.Empty;
            foreach (var colorData in clanBadgeColorsData)
            {
                if (colorData.BadgeColorCode == colorCode)
                {
                    badgeColorID = colorData.BadgeId;
                    break;
                }
            }

            Debug.Assert(!string.IsNullOrEmpty(badgeColorID), "Cannot find badgeColorID for this color code: " + colorCode);
            return badgeColorID;
        }

        /// <summary>
        /// Highlighting compares crests rather than references, so the passed badge does not need
        /// to be one of the grid items.
        /// </summary>
        private void OnClanBadgeSelected(ClanBadge selectedClanBadge)
        {
            this.selectedClanBadge = selectedClanBadge;
            UpdateClanBadgeDisplay();
        }

        /// <summary>
        /// After SetClanBadgesColor gives each item new data, this points selectedClanBadge at the
        /// grid item sharing its crest, so OK reports the new color. Example: crest A is selected
        /// and the user picks a color. Every item gets that color ID, and selectedClanBadge becomes
        /// the crest-A item carrying it.
        /// </summary>
        private void UpdateSelectedClanBadge()
        {
            foreach (var item in clanBadges)
            {
                if (selectedClanBadge.Data.BadgeCrest == item.Data.BadgeCrest)
                {
                    selectedClanBadge = item;
                }
            }
        }

        private void UpdateClanBadgeDisplay()
        {
            foreach (var item in clanBadges)
            {
                item.SetSelected(item.Data.BadgeCrest == selectedClanBadge.Data.BadgeCrest);
            }
        }

        /// <summary>
        /// With no argument, the color ID comes from mapping selectedColor through
        /// GetClanBadgeColorID. With an argument, the ID is used as given, and selectedColor and
        /// the picker are synced from the selected badge's color game data.
        /// </summary>
        private void SetClanBadgesColor(string badgeColorID = "")
        {
            string colorID = string.Empty;
            if(string.IsNullOrEmpty(badgeColorID))
            {
                colorID = GetClanBadgeColorID(selectedColor);
            }
            else
            {
                colorID = badgeColorID;
                selectedColor = selectedClanBadge.Data.GetBadgeColorGameData().BadgeColorCode;
                clanBadgeColorCustomization.ForceSelectColor(selectedColor);
            }
                
            foreach (var item in clanBadges)
            {
                item.SetData(new ClanBadgeData(item.Data.BadgeCrest, colorID));
            }
            UpdateSelectedClanBadge();
        }

        private bool HasClanBadgeColorID(string badgeColor)
        {
            return GetClanBadgeColorID(badgeColor) != null;
        }
        /// <summary>
        /// The null check skips raising the event when nobody has subscribed; the dialog closes
        /// either way.
        /// </summary>
        private void OnOkButtonClick()
        {
            if(BadgeSelected != null)
            {
                BadgeSelected(selectedClanBadge.Data);
            }
            Close();
        }
    }
}
