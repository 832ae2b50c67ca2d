namespace TaltaTix.Hope.UI.Clans
{
    using System;
    using Dialog;
    using Hope.Clans;
    using Hope.PlayerManagement;
    using Hope.UI.Common;
    using Hope.UI.Common.QuickMenu;
    using Pooling;
    using UI.PlayerProfile;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    /// <summary>
    /// Pooled row for one clan member. Init runs each time the row is taken from the pool, and
    /// OnReturned clears per-use state.
    /// </summary>
    public class ClanMemberUIElement : PoolObject
    {
        [SerializeField, NotNull]
        private HopeButton editButton;

        [SerializeField, NotNull]
        private Text playerLevel;

        [SerializeField, NotNull]
        private Text playerName;

        [SerializeField, NotNull]
        private Text playerRole;

        [SerializeField, NotNull]
        private GameObject currentPlayerBackground;

        [SerializeField, NotNull]
        private GameObject normalBG;

        [SerializeField, NotNull]
        private GameObject onlineStatus;

        [SerializeField, NotNull]
        private GameObject pvpScoreIcon;

        [SerializeField, NotNull]
        private GameObject tournamentScoreIcon;

        [SerializeField, NotNull]
        private HopeButton playerInfoButton;

        [SerializeField, NotNull]
        private Text statTitleText;

        [SerializeField, NotNull]
        private Text statValueText;

        [SerializeField, NotNull]
        private Text scoreTitleText;

        [SerializeField, NotNull]
        private Text scoreValueText;

        [SerializeField, NotNull]
        private ClanQuickMenuPopupManager clanQuickMenuPopupManager;

        [SerializeField, NotNull]
        private RectTransform quickMenuContainer;

        public Action<ClanMember> EditMember;
        private Clan clan;
        private ClanMember clanMember;
        private ClanMember viewer;
        private bool isEditMenuOpen;
        private bool isCurrentPlayer;
        private QuickMenuPopup quickMenuPopup;

        public void Init(Clan clan, ClanMember viewer, ClanMember displayedClanMember, ClanMemberTab.ClanMemberDisplayTypes displayType)
        {
            // These assertions only log; a null member still throws below when its data is read.
            Debug.Assert(clan != null, "Clan cannot be null");
            Debug.Assert(displayedClanMember != null, "Clan member cannot be null");

            this.clan = clan;
            this.viewer = viewer;
            this.clanMember = displayedClanMember;
            // Marks the local player's own row, which gets its own background, no edit button and
            // a disabled profile button.
            this.isCurrentPlayer = CurrentPlayer.Profile.PlayerId == this.clanMember.Data.PlayerID;
            this.SetPlayerInfo(this.clanMember);
            this.SetBackground(this.isCurrentPlayer);
            this.DisplayEditButton(viewer);
            this.SetOnlineStatus(this.clanMember.IsOnline);
            this.SetDisplayInfo(displayType);

            // With a null viewer the quick menu is never initialized; the edit button is also
            // hidden then, so ShowPopup cannot be reached from this row.
            if (viewer != null)
            {
                this.clanQuickMenuPopupManager.Init(clan, this.quickMenuContainer, viewer, this.clanMember, () =>
                {
                    // The flag is cleared when the popup is destroyed, so the edit button can open
                    // it again.
                    this.isEditMenuOpen = false;
                });
            }

            // Players cannot open their own profile from this list.
            this.playerInfoButton.interactable = !this.isCurrentPlayer;
        }

        public void SetDisplayInfo(ClanMemberTab.ClanMemberDisplayTypes displayType)
        {
            Debug.Assert(this.clanMember != null, "Clan member cannot be null");

            // Overall shows weekly donations and PvP rating; any other display type shows battles
            // played and tournament score.
            if (displayType == ClanMemberTab.ClanMemberDisplayTypes.Overall)
            {
                this.SetStatColumnInfo("common/column-name/donated".Get(), this.clanMember.Data.DonationSentPerWeek);
                this.SetScoreColumnInfo("common/column-name/pvp-scores".Get(), this.clanMember.Data.PvpRating);
            }
            else
            {
                this.SetStatColumnInfo("common/column-name/battle-played".Get(), this.clanMember.Data.BattlePlayedCount);
                this.SetScoreColumnInfo("common/column-name/tournament-scores".Get(), this.clanMember.Data.TournamentScore);
            }

            this.SetScoreIcon(displayType);
        }

        /// <summary>
        /// Cleared so a reused row does not keep a subscriber or a popup from its previous use.
        /// </summary>
        public override void OnReturned()
        {
            this.EditMember = null;
            if (this.quickMenuPopup != null)
            {
                UnityEngine.Object.Destroy(this.quickMenuPopup.gameObject);
            }
        }

        /// <summary>
        /// Sets the active state of the score icon depending on the current display type.
        /// </summary>
        /// <param name="displayType"> The current display type </param>
        private void SetScoreIcon(ClanMemberTab.ClanMemberDisplayTypes displayType)
        {
            if (displayType == ClanMemberTab.ClanMemberDisplayTypes.Overall)
            {
                this.pvpScoreIcon.SetActive(true);
                this.tournamentScoreIcon.SetActive(false);
            }
            else
            {
                this.pvpScoreIcon.SetActive(false);
                this.tournamentScoreIcon.SetActive(true);
            }
        }

        /// <summary>
        /// Displays the edit button for members with higher role.
        /// </summary>
        /// <param name="viewer"> The viewing player. </param>
        private void DisplayEditButton(ClanMember viewer)
        {
            // Lower Role values rank higher, because promotion subtracts one. The button therefore
            // shows only when the viewer outranks this member and the row is not the viewer's own.
            var displayEditButton = !this.isCurrentPlayer && viewer != null && viewer.Role < this.clanMember.Role;
            this.editButton.gameObject.SetActive(displayEditButton);
        }

        /// <summary>
        /// Sets the visibility of the online status indicator.
        /// </summary>
        /// <param name="isOnline">The online state of the member.</param>
        private void SetOnlineStatus(bool isOnline)
        {
            this.onlineStatus.SetActive(isOnline);
        }

        /// <summary>
        /// Sets the donated stat column.
        /// </summary>
        /// <param name="title"> The column title </param>
        /// <param name="value"> The column value </param>
        private void SetStatColumnInfo(string title, long value)
        {
            this.SetStatTitleText(title);
            this.SetStatValueText(value);
        }

        /// <summary>
        /// Sets the score column depending on the current tabs columns setting.
        /// </summary>
        /// <param name="title">The column title.</param>
        /// <param name="value">They column value.</param>
        private void SetScoreColumnInfo(string title, long value)
        {
            this.SetScoreTitleText(title);
            this.SetScoreValueText(value);
        }

        /// <summary>
        /// Sets the donated stat title.
        /// </summary>
        /// <param name="text"> The new text to display. </param>
        private void SetStatTitleText(string text)
        {
            this.statTitleText.text = text;
        }

        /// <summary>
        /// Sets the score title.
        /// </summary>
        /// <param name="text"> The new text to display. </param>
        private void SetScoreTitleText(string text)
        {
            this.scoreTitleText.text = text;
        }

        /// <summary>
        /// Sets the donation value.
        /// </summary>
        /// <param name="value"> The new text to display. </param>
        private void SetStatValueText(long value)
        {
            this.statValueText.text = value.ToString();
        }

        /// <summary>
        /// Sets the score value.
        /// </summary>
        /// <param name="value">The new text to display.</param>
        private void SetScoreValueText(long value)
        {
            this.scoreValueText.text = value.ToString();
        }

        /// <summary>
        /// The guard stops several popups from stacking. The flag is cleared by the destroy
        /// callback passed to the manager in Init.
        /// </summary>
        private void OnEditButtonclicked()
        {
            if (!this.isEditMenuOpen)
            {
                this.quickMenuPopup = this.clanQuickMenuPopupManager.ShowPopup();
                this.isEditMenuOpen = true;
            }
        }

        /// <summary>
        /// Sets Clan member info to UI.
        /// </summary>
        /// <param name="clanMember">Member data.</param>
        private void SetPlayerInfo(ClanMember clanMember)
        {
            this.playerLevel.text = clanMember.Data.PlayerLevel.ToString();
            this.playerName.text = clanMember.Data.PlayerName;
            this.playerRole.text = ClanLocalizationLookupHelper.GetRoleLocalization(clanMember.Role);
        }

        private void ShowMemberProfile()
        {
            var dialog = DialogManager.Instance.Factory.Create<PlayerProfileDialog>();
            dialog.SetPlayer(this.clanMember.Data.PlayerID);
            DialogManager.Instance.ShowDialog(dialog);
        }

        /// <summary>
        /// Sets background for Self card or default.
        /// </summary>
        /// <param name="isSelf">Is card for self</param>
        private void SetBackground(bool isSelf)
        {
            this.currentPlayerBackground.SetActive(isSelf);
            this.normalBG.SetActive(!isSelf);
        }

        /// <summary>
        /// Handlers are wired once per instance in Awake, not in Init, so pooled reuse does not
        /// subscribe them twice.
        /// </summary>
        private void Awake()
        {
            // This check lets the row work when no edit button is assigned.
            if (this.editButton != null)
            {
                this.editButton.ButtonClicked += this.OnEditButtonclicked;
            }

            this.playerInfoButton.ButtonClicked += this.ShowMemberProfile;
        }
    }
}
