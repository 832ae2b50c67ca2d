/*
 * A standalone popup for managing one clan member. It fills one button for each role other than
 * the member's current role, labels it as promote or demote, and enables only the buttons the
 * managing member may use. Confirmed actions send a clan request behind a loading overlay, and
 * OnManageRequestDone ends the overlay and destroys the popup whatever the result. Before asking
 * for confirmation, the kick path checks the clan's minimum size and the current player's kick
 * cooldown.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using System;
    using Backend;
    using Dialog;
    using Hope.Clans;
    using Hope.PlayerManagement;
    using Hope.UI.Common;
    using Hope.UI.PlayerProfile;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;
    using TaltaTix.Utilities;
    using TaltaTix.Utilities.Inspector;

    public class EditMemberPopup : MonoBehaviour
    {
        /// <summary>
        /// One group for each Role except the member's own, filled in Role value order; the array
        /// length must be the number of Role names minus one.
        /// </summary>
        [SerializeField]
        private ManageButtonGroup[] manageButtons;

        [SerializeField]
        private HopeButton kickButton;

        [SerializeField]
        private HopeButton closeButton;

        [SerializeField]
        private ClanMemberUIElement memberItem;

        [SerializeField]
        private ClanMember memberData;

        [SerializeField]
        private Sprite activeButtonSprite;

        [SerializeField]
        private Sprite inactiveButtonSprite;

        /// <summary>
        /// Set by InitMemberInfo and read by every request handler, so that method must run before
        /// any button is clicked.
        /// </summary>
        private Clan clan;

        [Serializable]
        private struct ManageButtonGroup
        {
            public Text ButtonText;
            public HopeButton ManageButton;
        }

        public void InitMemberInfo(ClanMember member, ClanMember manager, Clan clan)
        {
            this.clan = clan;
            // The loop skips the member's own role, so every other role takes exactly one button.
            Debug.Assert(this.manageButtons.Length == Enum.GetNames(typeof(Role)).Length - 1, "Manage button length should match with role-1");
            this.memberItem.SetActive(true);
            this.memberData = member;
            var buttonIndex = 0;

            // Enum.GetValues returns roles sorted by value, so the buttons run from the highest
            // rank down. For example, with four roles and a member at the third, the first two
            // roles become promote buttons 0 and 1, and the fourth becomes demote button 2.
            foreach (Role role in Enum.GetValues(typeof(Role)))
            {
                if (role == member.Role)
                {
                    continue;
                }

                var buttonText = string.Empty;
                bool isActive;

                // A smaller Role value is a higher rank, so roles with values below the member's
                // are promotions.
                if (role < member.Role)
                {
                    buttonText = string.Format("clans/edit-member-popup/promote-button".Get(), role.ToString());
                    // Promotion needs both the manager's permission and the member's own
                    // eligibility for that role; demotion below checks only the manager.
                    isActive = manager.CanPromote(role) && this.memberData.CanPromoteTo(role);
                    if (isActive)
                    {
                        // Each foreach iteration has its own role variable, so every handler keeps
                        // its button's role. Inactive buttons get no handler.
                        this.manageButtons[buttonIndex].ManageButton.ButtonClicked += () =>
                        {
                            this.OnClickPromote(role);
                        };
                    }
                }
                else
                {
                    buttonText = string.Format("clans/edit-member-popup/demote-button".Get(), role.ToString());
                    isActive = manager.CanDemote(role);

                    if (isActive)
                    {
                        this.manageButtons[buttonIndex].ManageButton.ButtonClicked += () =>
                        {
                            this.OnClickDemote(role);
                        };
                    }
                }

                this.manageButtons[buttonIndex].ButtonText.text = buttonText;
                this.manageButtons[buttonIndex].ManageButton.interactable = isActive;
                this.manageButtons[buttonIndex].ManageButton.image.sprite = isActive ? this.activeButtonSprite : this.inactiveButtonSprite;

                buttonIndex++;
            }

            // The kick button is only disabled, never hidden; when kicking is allowed, clicking it
            // runs the checks in OnClickKick.
            if (!manager.CanKick(member.Role))
            {
                this.kickButton.interactable = false;
                this.kickButton.image.sprite = this.inactiveButtonSprite;
            }
            else
            {
                this.kickButton.ButtonClicked += this.OnClickKick;
            }

            // Close is bound regardless of the manager's permissions.
            this.closeButton.ButtonClicked += this.Close;
        }

        public void OnClickPromote(Role role)
        {
            string title, message;

            // Promotion to Leader uses its own fixed title and message; other roles name the
            // member and the localized target role.
            if (role == Role.Leader)
            {
                title = "clans/edit-member-popup/promote-leader-title".Get();
                message = "clans/edit-member-popup/promote-leader-message".Get();
            }
            else
            {
                title = "clans/edit-member-popup/promote-confirm-title".Get();
                message = string.Format("clans/edit-member-popup/promote-confirm-message".Get(), this.memberData.Data.PlayerName, ClanLocalizationLookupHelper.GetRoleLocalization(role));
            }

            HopeDialogHelper.ShowConfirmation(title, message, (result) =>
            {
                if (result)
                {
                    LoadingOverlay.ShowLoading();
                    // OnManageRequestDone ends the overlay and closes the popup when the response
                    // arrives.
                    this.clan.ChangeMemberRoleRequest(this.memberData.Data.PlayerID, role, this.OnManageRequestDone);
                }
            });
        }

        public void OnClickDemote(Role role)
        {
            string message = string.Format("clans/edit-member-popup/demote-confirm-message".Get(), this.memberData.Data.PlayerName, ClanLocalizationLookupHelper.GetRoleLocalization(role));
            HopeDialogHelper.ShowConfirmation("clans/edit-member-popup/demote-confirm-title".Get(), message, (result) =>
            {
                if (result)
                {
                    LoadingOverlay.ShowLoading();
                    this.clan.ChangeMemberRoleRequest(this.memberData.Data.PlayerID, role, this.OnManageRequestDone);
                }
            });
        }

        public void OnClickKick()
        {
            if (!this.clan.CanReduceMemberCount())
            {
                // If the clan is at its lower clan limit, disallow kicks and show error message.
                HopeDialogHelper.ShowMessage("clans/edit-member-popup/unable-to-kick-minimum-title".Get(), "clans/edit-member-popup/unable-to-kick-minimum-message".Get());
                return;
            }

            if (CurrentPlayer.Profile.ClanKickTimeStamp.HasValue)
            {
                var currentServerTime = TimeManager.ConvertTimestampToDateTime(BackendService.Instance.ServerTime);
                // timeLeft is the stored stamp minus server time. TotalMinutes is fractional, so
                // even 30 seconds left (0.5) blocks the kick, while a stamp two hours in the past
                // gives -120 and lets the kick go ahead.
                var timeLeft = (DateTime)CurrentPlayer.Profile.ClanKickTimeStamp - currentServerTime;

                // If the player cannot kick again yet, show an error message.
                if (timeLeft.TotalMinutes > 0)
                {
                    var timeString = TimeFormat.Format(timeLeft, TimeFormat.Component.Hour, TimeFormat.Component.Minute);
                    var message = string.Format("clans/edit-member-popup/kick-cooldown-message".Get(), timeString);

                    // Unlike the minimum-size case, dismissing the cooldown message also closes
                    // this popup.
                    HopeDialogHelper.ShowMessage("clans/edit-member-popup/kick-cooldown-title".Get(), message, this.Close);
                    return;
                }
            }

            var messageKick = string.Format("clans/edit-member-popup/kick-confirm-message".Get(), this.memberData.Data.PlayerName);

            HopeDialogHelper.ShowConfirmation("clans/edit-member-popup/kick-confirm-title".Get(), messageKick, (result) =>
            {
                if (result)
                {
                    LoadingOverlay.ShowLoading();
                    // A kick shares OnManageRequestDone with the role changes.
                    this.clan.KickPlayer(this.memberData.Data.PlayerID, this.OnManageRequestDone);
                }
            });
        }

        public void Close()
        {
            // Destroys the popup's GameObject; every request, successful or failed, ends here.
            Destroy(this.gameObject);
        }

        private void OnManageRequestDone(Response response)
        {
            if (!response.IsSuccess)
            {
                HopeDialogHelper.ShowMessage("common/misc/error", response.ExceptionMessage);
            }

            // The overlay is finished before the popup is destroyed, on success and failure alike.
            LoadingOverlay.LoadingFinish();
            this.Close();
        }
    }
}
